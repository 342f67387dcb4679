/*
 * States of player input movement: idle, moving, or one of two attacks.
 */
namespace Futuron
{
	public enum PlayerInputMovementState
	{
		Idle,
		Moving,
		Atack1,
		Atack2
	}
}
