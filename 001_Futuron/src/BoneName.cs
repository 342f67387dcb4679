/*
 * Names the bones an item can attach to; only the right hand is defined.
 */
namespace Futuron
{
	public enum BoneName
	{
		RightHand
	}
}
