/*
 * Player input source with an enable switch, a horizontal angle, and GetState returning a
 * PlayerState.
 */
namespace Futuron
{
	public interface IPlayerInput
	{
		float HorizontalAngle { get; set; }
        bool Enabled { get; set; }
		PlayerState GetState();
	}
}
