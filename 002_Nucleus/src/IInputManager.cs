/*
 * Input manager contract covering keyboard, mouse, gamepad and touch. Most gamepad queries come as
 * overloads without a player and with a PlayerIndex, and triggers, thumbsticks and IsButtonRelease
 * also take an int player. It is also a control and an engine manager, so one implementation
 * serves all three roles.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Nucleus
{
    public interface IInputManager : IControl, INDisposable, IEngineManager
    {
        /// <summary>
        /// Nullable, unlike MousePosition, so it can hold no value at all.
        /// </summary>
        Vector2? SetMousePosition
        {
            get;
            set;
        }
        /// <summary>
        /// Two key snapshots; NTextBox, through Core.Instance.InputManager, treats a key present in
        /// the current array but absent from the last one as a new press.
        /// </summary>
        Keys[] GetCurrentPressedKeys();
        Keys[] GetLastPressedKeys();
        PlayerIndex GetOKButtonPlayerIndex();
        bool IsBackOrEscapeDown();
        bool IsBackOrEscapeDown(PlayerIndex player);
        bool IsBackOrEscapePress();
        bool IsBackOrEscapePress(PlayerIndex player);
        /// <summary>
        /// Down, Press, Release and Up queries share this shape; IsButtonUp exists only with a
        /// PlayerIndex.
        /// </summary>
        bool IsButtonDown(Buttons button);
        bool IsButtonDown(Buttons button, PlayerIndex player);
        bool IsButtonPress(Buttons button);
        bool IsButtonPress(Buttons button, PlayerIndex player);
        bool IsButtonPressDirectionDown();
        bool IsButtonPressDirectionDown(PlayerIndex player);
        bool IsButtonPressDirectionLeft();
        bool IsButtonPressDirectionLeft(PlayerIndex player);
        bool IsButtonPressDirectionRight();
        bool IsButtonPressDirectionRight(PlayerIndex player);
        bool IsButtonPressDirectionUp();
        bool IsButtonPressDirectionUp(PlayerIndex player);
        bool IsButtonRelease(Buttons button);
        bool IsButtonRelease(Buttons button, PlayerIndex player);
        bool IsButtonRelease(Buttons button, int player);
        bool IsButtonUp(Buttons button, PlayerIndex player);
        bool IsCancelDown();
        bool IsCancelDown(PlayerIndex player);
        bool IsCancelPress();
        bool IsCancelPress(PlayerIndex player);
        bool IsKeyDown(Keys key);
        bool IsKeyPress(Keys key);
        bool IsKeyRelease(Keys key);
        bool IsKeyUp(Keys key);
        /// <summary>
        /// Mouse queries take a MouseHandlerButton and have no player overloads.
        /// </summary>
        bool IsMouseButtonDown(MouseHandlerButton mb);
        bool IsMouseButtonPress(MouseHandlerButton mb);
        bool IsMouseButtonRelease(MouseHandlerButton mb);
        bool IsMouseButtonUp(MouseHandlerButton mb);
        bool IsOKDown();
        bool IsOKDown(PlayerIndex player);
        bool IsOKPress();
        bool IsOKPress(PlayerIndex player);
        Vector2 LeftThumbStick();
        Vector2 LeftThumbStick(PlayerIndex player);
        Vector2 LeftThumbStick(int player);
        float LeftTrigger();
        float LeftTrigger(PlayerIndex player);
        float LeftTrigger(int player);
        Vector2 MousePosition { get; set; }
        Vector2 MousePositionDelta { get; }
        Vector2 RightThumbStick();
        Vector2 RightThumbStick(PlayerIndex player);
        Vector2 RightThumbStick(int player);
        float RightTrigger();
        float RightTrigger(PlayerIndex player);
        float RightTrigger(int player);
        float ScrollWheelDelta { get; }
        /// <summary>
        /// Also declared by IControl; one public Update method satisfies both interfaces.
        /// </summary>
        void Update();
        Rectangle GetMouseRectangle();
        /// <summary>
        /// Mouse helpers: a rectangle for the cursor and a MouseIntersection result against a given
        /// rectangle.
        /// </summary>
        MouseIntersection GetMouseIntersection(Rectangle rectangle);
        /// <summary>
        /// Touch input: virtual thumbsticks, the gesture list and the raw touch collection.
        /// </summary>
        VirtualThumbsticks VirtualThumbsticks { get; }
        List<GestureSample> Gestures { get; }
        TouchCollection TouchCollection { get; }
    }
}
