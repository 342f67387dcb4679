/*
 * Classifies a point as friendly, enemy or quest.
 */
namespace Futuron
{
	public enum NavstarPointType
	{
		Friendly,
		Enemy,
		Quest
	}
}
