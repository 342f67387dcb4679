/*
 * Lists the animations a character can play: idle, movement, three attacks, three specials,
 * deaths, falls, jumps and armed variants.
 */
namespace Futuron
{
	public enum AnimationTypeEnum
	{
		Idle,
		Walk,
		Run,
		Attack1,
		Attack2,
		Attack3,
		Special1,
		Special2,
		Special3,
		Die,
		FrontDie,
		BackDie,
		FrontFall,
		BackFall,
		PunchReceive,
		Skipped,
		AirJump,
		JumpStoped,
		JumpRunning,
		BigJump,
		RunArmed,
		WalkArmedFront,
		WalkArmedBack,
		WalkArmedRight,
		WalkArmedLeft,
		IdleArmed
	}
}
