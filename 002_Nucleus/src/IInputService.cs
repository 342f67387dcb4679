/*
 * Service contract that exposes the concrete InputManager.
 */
namespace Nucleus
{
    public interface IInputService
    {
        InputManager InputManager { get; }
    }
}
