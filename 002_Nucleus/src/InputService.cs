#region Using Statements

#endregion

namespace Nucleus
{
    /// <summary>
    /// A service that allows input state to be accessed as a service.
    /// </summary>
    public class InputService : IInputService
    {
        InputManager inputManager;

        /// <summary>
        /// The given manager is kept by reference and handed back unchanged.
        /// </summary>
        public InputService(InputManager inputState) { this.inputManager = inputState; }

        public InputManager InputManager { get { return inputManager; } }

        /// <summary>
        /// Implicit conversion for InputManager
        /// </summary>
        public static implicit operator InputManager(InputService cs)
        {
            // Converting a null InputService throws here, since cs is used without a check.
            return cs.InputManager;
        }
    } // class InputService

} // namespace Nucleus
