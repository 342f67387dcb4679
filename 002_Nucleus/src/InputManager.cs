using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using System.Linq;

namespace Nucleus
{
    /// <summary>
    /// Handles input.
    /// </summary>
    public class InputManager : BaseControl, IInputManager
    {
        #region Class Variables

        /// <summary>
        /// If user is using virtual thumbsticksum, this is the instance being updated inside the input manager.
        /// </summary>
        VirtualThumbsticks virtualThumbsticks = new VirtualThumbsticks();

        /// <summary>
        /// GamePad state.
        /// </summary>
        private GamePadState[] currentPadState;
        /// <summary>
        /// Previous GamePad state.
        /// </summary>
        private GamePadState[] previousPadState;

        /// <summary>
        /// Keyboard state.
        /// </summary>
        private KeyboardState currentKeyState;
        /// <summary>
        /// Previous Keyboard state.
        /// </summary>
        private KeyboardState previousKeyState;

        /// <summary>
        /// Mouse state.
        /// </summary>
        private MouseState currentMouseState;
        /// <summary>
        /// Previous mouse state.
        /// </summary>
        private MouseState previousMouseState;
        //Keeps track of mouse position.
        private Vector2 mousePosition;

        /// <summary>
        /// All keyboard keys
        /// </summary>
        readonly Keys[] keyArray = InputHelper.GetValuesArray<Keys>();

        /// <summary>
        /// Player indexes.
        /// </summary>
        readonly PlayerIndex[] padArray = InputHelper.GetValuesArray<PlayerIndex>();

        /// <summary>
        /// All game pad buttons.
        /// </summary>
        readonly Buttons[] buttonArray = InputHelper.GetValuesArray<Buttons>();

        /// <summary>
        /// Delta of mouse position.
        /// </summary>
        Vector2 mousePositionDelta = Vector2.Zero;
        #endregion

        #region Public Methods

        /// <summary>
        /// Default constructor. Sets up our game pad information and gestures for mobile.
        /// </summary>
        public InputManager()
        {
            // The virtual thumbsticks are registered in the inherited Controls collection under
            // the key "VirtualThumbsticks", so that key is taken for this manager.
            Controls.Add("VirtualThumbsticks", virtualThumbsticks);

            //Builds our player indexes.
            currentPadState = new GamePadState[4];
            // There is one slot per player. The per-player methods cast PlayerIndex to int to
            // index these arrays, which relies on One..Four being 0..3.
            previousPadState = new GamePadState[4];

            for (int i = 0; i < 4; i++)
            {
                // Previous and current start equal, so no pad button reads as pressed or released
                // on the first update.
                previousPadState[i] = currentPadState[i] = GamePad.GetState(padArray[i]);
            }

            //Gets default keyboard state.
            previousKeyState = Keyboard.GetState();
            // Both keyboard states are read here, so a key already held at construction does not
            // count as a press on the first update.
            currentKeyState = Keyboard.GetState();

            // The list starts empty. Update refills it only while some gesture type is enabled;
            // otherwise it keeps whatever it last held.
            Gestures = new List<GestureSample>();

            //Gets default mouse state.
            previousMouseState = Mouse.GetState();
            currentMouseState = Mouse.GetState();
            // mousePosition mirrors currentMouseState and is refreshed in Update after any forced
            // move.
            mousePosition = new Vector2(currentMouseState.X, currentMouseState.Y);
        }
        #endregion

        #region Properities

        /// <summary>
        /// [Read Only] All the TouchCollection gestures for a phone/tablet.
        /// </summary>
        public static TouchCollection TouchCollection { get { return touchCollection; } }
        /// <summary>
        /// Instance of TouchCollection.
        /// </summary>
        static TouchCollection touchCollection = default(TouchCollection);

        /// <summary>
        /// [Read Only] Gets the instance of VirtualThumbsticks as a read only.
        /// </summary>
        public VirtualThumbsticks VirtualThumbsticks { get { return virtualThumbsticks; } }

        /// <summary>
        /// This will set the mouse position to the vector supplied. If no mouse then no affect.
        /// </summary>
        public Vector2? SetMousePosition { get; set; }

        /// <summary>
        /// Collection of gestures.
        /// </summary>
        public List<GestureSample> Gestures { get; set; }

        #endregion

        #region InputManager Methods

        /// <summary>
        /// Resets the input manager, used for when input needs to be refreshed such as when an update skips
        /// 60 times a second and you want to ensure that users are not missing a button press.
        /// </summary>
        public void Reset()
        {
            // Only the forced cursor position is dropped here; pad, key and mouse states are left
            // as they are.
            SetMousePosition = null;
        }

        /// <summary>
        /// Updates all input states and collects gestures if they are enabled.
        /// </summary>
        public void Update()
        {
            //Updates all touches.
            touchCollection = TouchPanel.GetState();

            //Are we using screen gestures?
            if (TouchPanel.EnabledGestures != GestureType.None)
            {
                //Clears out old gestures.
                Gestures.Clear();

                //Keep looping through gestures.
                while (TouchPanel.IsGestureAvailable)
                {
                    //Reads the gesture.
                    GestureSample gesture = TouchPanel.ReadGesture();

                    //Adds it to our list.
                    Gestures.Add(gesture);
                }
            }

            //Let's update all our player pad states.
            for (int i = 0; i < currentPadState.Length; i++)
            {
                // Current has to move into previous before the new read, or both would hold this
                // frame and no press or release could be seen.
                previousPadState[i] = currentPadState[i];
                currentPadState[i] = GamePad.GetState(padArray[i]);
            }
            // The phone's hardware Back key is Escape on a desktop keyboard.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
                currentPadState[0] = new GamePadState(currentPadState[0].ThumbSticks, currentPadState[0].Triggers, new GamePadButtons(Buttons.Back), currentPadState[0].DPad);

            //Is there a mouse?
            previousMouseState = currentMouseState;
            // Nothing in Update clears SetMousePosition, so the cursor is forced to it on every
            // update until Reset or a null assignment.
            if (SetMousePosition != null)
            {
                // Previous takes the real cursor position just before the move, so
                // MousePositionDelta measures the jump from the real cursor to the forced spot.
                // Buttons and scroll wheel keep last update's values for press and release.
                MouseState realMouseState = Mouse.GetState();
                previousMouseState = new MouseState(realMouseState.X, realMouseState.Y, previousMouseState.ScrollWheelValue, previousMouseState.LeftButton, previousMouseState.MiddleButton, previousMouseState.RightButton, previousMouseState.XButton1, previousMouseState.XButton2);
                // The casts truncate toward zero, so an X of 10.7 moves the cursor to 10.
                Mouse.SetPosition((int)SetMousePosition.Value.X, (int)SetMousePosition.Value.Y);
            }
            // This read comes after any forced move, so it sees the new position.
            currentMouseState = Mouse.GetState();
            mousePosition.X = currentMouseState.X;
            mousePosition.Y = currentMouseState.Y;

            //Let's grab our current Keyboard state.
            previousKeyState = currentKeyState;
            // Same shift as the pads: previous takes last frame, current takes this one.
            currentKeyState = Keyboard.GetState();

            //Call control update.
            base.Update();
        }

        /// <summary>
        /// Tests either a controller backbutton was pressed or a keyboard escape button was pressed.
        /// </summary>
        /// <returns></returns>
        public bool IsBackOrEscapeDown()
        {
            // This overload checks Back on all four pads. The keyboard is shared, so Escape counts
            // for every player.
            return IsButtonDown(Buttons.Back) || IsKeyDown(Keys.Escape);
        }

        /// <summary>
        /// Tests either a controller back button was pressed or a keyboard escape button was pressed.
        /// </summary>
        /// <param name="player">The player to test on.</param>
        /// <returns></returns>
        public bool IsBackOrEscapeDown(PlayerIndex player)
        {
            // The player only narrows the pad check; Escape still comes from the one shared
            // keyboard.
            return IsButtonDown(Buttons.Back, player) || IsKeyDown(Keys.Escape);
        }

        /// <summary>
        /// Tests either a controller backbutton was pressed or a keyboard escape button was pressed.
        /// </summary>
        /// <returns></returns>
        public bool IsBackOrEscapePress()
        {
            // Press is an edge and holds for a single update, while Down stays true for as long as
            // the button is held.
            return IsButtonPress(Buttons.Back) || IsKeyPress(Keys.Escape);
        }

        /// <summary>
        /// Tests either a controller back button was pressed or a keyboard escape button was pressed.
        /// </summary>
        /// <param name="player">The player to test on.</param>
        /// <returns></returns>
        public bool IsBackOrEscapePress(PlayerIndex player)
        {
            return IsButtonPress(Buttons.Back, player) || IsKeyPress(Keys.Escape);
        }

        /// <summary>
        /// Tests either a controller A or start button is down or a keyboard enter key is down.
        /// </summary>
        /// <returns></returns>
        public bool IsOKDown()
        {
            // Any of the four pads can satisfy this, and A and Start are interchangeable.
            return IsButtonDown(Buttons.A) || IsButtonDown(Buttons.Start) || IsKeyDown(Keys.Enter);
        }

        /// <summary>
        /// Tests either a controller A or start button is down or a keyboard enter key is down.
        /// </summary>
        /// <param name="player">The player to test on.</param>
        /// <returns></returns>
        public bool IsOKDown(PlayerIndex player)
        {
            return IsButtonDown(Buttons.A, player) || IsButtonDown(Buttons.Start, player) || IsKeyDown(Keys.Enter);
        }

        /// <summary>
        /// Tests either a controller B or back button is down or a keyboard escape key is down.
        /// </summary>
        /// <returns></returns>
        public bool IsCancelDown()
        {
            return IsButtonDown(Buttons.B) || IsButtonDown(Buttons.Back) || IsKeyDown(Keys.Escape);
        }

        /// <summary>
        /// Tests either a controller B or back button is down or a keyboard escape key is down.
        /// </summary>
        /// <param name="player">The player to test on.</param>
        /// <returns></returns>
        public bool IsCancelDown(PlayerIndex player)
        {
            return IsButtonDown(Buttons.B, player) || IsButtonDown(Buttons.Back, player) || IsKeyDown(Keys.Escape);
        }

        /// <summary>
        /// Tests either a controller A or start button was pressed or a keyboard enter key was pressed.
        /// </summary>
        /// <returns></returns>
        public bool IsOKPress()
        {
            return IsButtonPress(Buttons.A) || IsButtonPress(Buttons.Start) || IsKeyPress(Keys.Enter);
        }

        /// <summary>
        /// Tests either a controller A or start button was pressed or a keyboard enter key was pressed.
        /// </summary>
        /// <param name="player">The player to test on.</param>
        /// <returns></returns>
        public bool IsOKPress(PlayerIndex player)
        {
            return IsButtonPress(Buttons.A, player) || IsButtonPress(Buttons.Start, player) || IsKeyPress(Keys.Enter);
        }

        /// <summary>
        /// Tests either a controller B or back button was pressed or a keyboard escape key was pressed.
        /// </summary>
        /// <returns></returns>
        public bool IsCancelPress()
        {
            return IsButtonPress(Buttons.B) || IsButtonPress(Buttons.Back) || IsKeyPress(Keys.Escape);
        }

        /// <summary>
        /// Tests either a controller B or back button was pressed or a keyboard escape key was pressed.
        /// </summary>
        /// <param name="player">The player to test on.</param>
        /// <returns></returns>
        public bool IsCancelPress(PlayerIndex player)
        {
            return IsButtonPress(Buttons.B, player) || IsButtonPress(Buttons.Back, player) || IsKeyPress(Keys.Escape);
        }

        /// <summary>
        /// Checks for a button press.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="player">The player index to check on.</param>
        /// <returns></returns>
        public bool IsButtonPress(Buttons button, PlayerIndex player)
        {
            // A press is down now and up in the previous update. A player value outside 0..3
            // throws IndexOutOfRangeException.
            return currentPadState[(int)player].IsButtonDown(button) && previousPadState[(int)player].IsButtonUp(button);
        }

        /// <summary>
        /// Checks for a button press on any player.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <returns></returns>
        public bool IsButtonPress(Buttons button)
        {
            // This returns on the first pad with the edge, so it reports that some player pressed,
            // not which one.
            for (int i = 0; i < 4; i++)
            {
                if (currentPadState[i].IsButtonDown(button) && previousPadState[i].IsButtonUp(button))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the player who pressed an ok button.
        /// </summary>
        /// <returns>Returns the player index that pressed the ok button or first player.</returns>
        public PlayerIndex GetOKButtonPlayerIndex()
        {
            for (int i = 0; i < 4; i++)
            {
                // Lower indexes win ties. PlayerIndex.One is also returned when nobody pressed, so
                // call IsOKPress first when "no press" has to be told apart.
                if (IsOKPress((PlayerIndex)i)) return (PlayerIndex)i;
            }
            return PlayerIndex.One;
        }

        /// <summary>
        /// Checks either the left thumbstick or the d-pad for a down directional press.
        /// </summary>
        /// <returns></returns>
        public bool IsButtonPressDirectionDown()
        {
            for (int i = 0; i < 4; i++)
            {
                // && binds tighter than ||, so this is (stick edge) || (d-pad edge). Each source
                // has its own edge, so tapping the d-pad while the stick is held still counts.
                if (currentPadState[i].IsButtonDown(Buttons.LeftThumbstickDown) && previousPadState[i].IsButtonUp(Buttons.LeftThumbstickDown) || currentPadState[i].IsButtonDown(Buttons.DPadDown) && previousPadState[i].IsButtonUp(Buttons.DPadDown))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks either the left thumbstick or the d-pad for a down directional press.
        /// </summary>
        /// <param name="player">The player index to check on.</param>
        /// <returns></returns>
        public bool IsButtonPressDirectionDown(PlayerIndex player)
        {
            // Same two-source edge test as the any-player version, for one pad only.
            return currentPadState[(int)player].IsButtonDown(Buttons.LeftThumbstickDown) && previousPadState[(int)player].IsButtonUp(Buttons.LeftThumbstickDown) || currentPadState[(int)player].IsButtonDown(Buttons.DPadDown) && previousPadState[(int)player].IsButtonUp(Buttons.DPadDown);
        }

        /// <summary>
        /// Checks either the left thumbstick or the d-pad for a up directional press.
        /// </summary>
        /// <returns></returns>
        public bool IsButtonPressDirectionUp()
        {
            for (int i = 0; i < 4; i++)
            {
                if (currentPadState[i].IsButtonDown(Buttons.LeftThumbstickUp) && previousPadState[i].IsButtonUp(Buttons.LeftThumbstickUp) || currentPadState[i].IsButtonDown(Buttons.DPadUp) && previousPadState[i].IsButtonUp(Buttons.DPadUp))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks either the left thumbstick or the d-pad for a up directional press.
        /// </summary>
        /// <param name="player">The player index to check on.</param>
        /// <returns></returns>
        public bool IsButtonPressDirectionUp(PlayerIndex player)
        {
            return currentPadState[(int)player].IsButtonDown(Buttons.LeftThumbstickUp) && previousPadState[(int)player].IsButtonUp(Buttons.LeftThumbstickUp) || currentPadState[(int)player].IsButtonDown(Buttons.DPadUp) && previousPadState[(int)player].IsButtonUp(Buttons.DPadUp);
        }

        /// <summary>
        /// Checks either the left thumbstick or the d-pad for a left directional press.
        /// </summary>
        /// <returns></returns>
        public bool IsButtonPressDirectionLeft()
        {
            for (int i = 0; i < 4; i++)
            {
                if (currentPadState[i].IsButtonDown(Buttons.LeftThumbstickLeft) && previousPadState[i].IsButtonUp(Buttons.LeftThumbstickLeft) || currentPadState[i].IsButtonDown(Buttons.DPadLeft) && previousPadState[i].IsButtonUp(Buttons.DPadLeft))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks either the left thumbstick or the d-pad for a left directional press.
        /// </summary>
        /// <param name="player">The player index to check on.</param>
        /// <returns></returns>
        public bool IsButtonPressDirectionLeft(PlayerIndex player)
        {
            return currentPadState[(int)player].IsButtonDown(Buttons.LeftThumbstickLeft) && previousPadState[(int)player].IsButtonUp(Buttons.LeftThumbstickLeft) || currentPadState[(int)player].IsButtonDown(Buttons.DPadLeft) && previousPadState[(int)player].IsButtonUp(Buttons.DPadLeft);
        }

        /// <summary>
        /// Checks either the left thumbstick or the d-pad for a right directional press.
        /// </summary>
        /// <returns></returns>
        public bool IsButtonPressDirectionRight()
        {
            for (int i = 0; i < 4; i++)
            {
                if (currentPadState[i].IsButtonDown(Buttons.LeftThumbstickRight) && previousPadState[i].IsButtonUp(Buttons.LeftThumbstickRight) || currentPadState[i].IsButtonDown(Buttons.DPadRight) && previousPadState[i].IsButtonUp(Buttons.DPadRight))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks either the left thumbstick or the d-pad for a right directional press.
        /// </summary>
        /// <param name="player">The player index to check on.</param>
        /// <returns></returns>
        public bool IsButtonPressDirectionRight(PlayerIndex player)
        {
            return currentPadState[(int)player].IsButtonDown(Buttons.LeftThumbstickRight) && previousPadState[(int)player].IsButtonUp(Buttons.LeftThumbstickRight) || currentPadState[(int)player].IsButtonDown(Buttons.DPadRight) && previousPadState[(int)player].IsButtonUp(Buttons.DPadRight);
        }

        /// <summary>
        /// Checks for a button release.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="player">The player index to check on.</param>
        /// <returns></returns>
        public bool IsButtonRelease(Buttons button, PlayerIndex player)
        {
            // A release is up now and down in the previous update, true for one update only.
            return currentPadState[(int)player].IsButtonUp(button) && previousPadState[(int)player].IsButtonDown(button);
        }

        /// <summary>
        /// Checks for a button release.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="player">The player index to check on.</param>
        /// <returns></returns>
        public bool IsButtonRelease(Buttons button, int player)
        {
            // The int is used as the array index directly, so only 0..3 are valid.
            return currentPadState[player].IsButtonUp(button) && previousPadState[player].IsButtonDown(button);
        }

        /// <summary>
        /// Checks for a button release.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <returns></returns>
        public bool IsButtonRelease(Buttons button)
        {
            for (int i = 0; i < 4; i++)
            {
                // Returns true as soon as any pad shows the release edge.
                if (currentPadState[i].IsButtonUp(button) && previousPadState[i].IsButtonDown(button))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests if a controller button is down.
        /// </summary>
        /// <param name="button">The button to test.</param>
        /// <param name="player">The player to test on.</param>
        /// <returns></returns>
        public bool IsButtonDown(Buttons button, PlayerIndex player)
        {
            // This is a level check with no edge, true every update the button is held.
            return currentPadState[(int)player].IsButtonDown(button);
        }

        /// <summary>
        /// Tests if a controller button is down on any player.
        /// </summary>
        /// <param name="button">The button to test.</param>
        /// <returns></returns>
        public bool IsButtonDown(Buttons button)
        {
            for (int i = 0; i < 4; i++)
            {
                // Any single pad holding the button is enough.
                if (currentPadState[i].IsButtonDown(button))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests if a controller button is up.
        /// </summary>
        /// <param name="button">The button to test.</param>
        /// <param name="player">The player to test on.</param>
        /// <returns></returns>
        public bool IsButtonUp(Buttons button, PlayerIndex player)
        {
            return currentPadState[(int)player].IsButtonUp(button);
        }

        /// <summary>
        /// Gets a left thumbstick movement in a vector.
        /// </summary>
        /// <returns>A positional vector of two floats (x, y)</returns>
        public Vector2 LeftThumbStick(PlayerIndex player)
        {
            return currentPadState[(int)player].ThumbSticks.Left;
        }

        /// <summary>
        /// Gets a left thumbstick movement in a vector.
        /// </summary>
        /// <returns>A positional vector of two floats (x, y)</returns>
        public Vector2 LeftThumbStick(int player)
        {
            return currentPadState[player].ThumbSticks.Left;
        }

        /// <summary>
        /// Gets a left thumbstick movement in a vector.
        /// </summary>
        /// <returns>A positional vector of two floats (x, y)</returns>
        public Vector2 LeftThumbStick()
        {
            Vector2 retVec = Vector2.Zero;
            for (int i = 0; i < 4; i++)
            {
                // A squared length over 0.01 means a magnitude over 0.1. For example (0.08, 0.05)
                // gives 0.0089 and is skipped, while (0.1, 0.05) gives 0.0125 and is returned.
                // Lower-numbered pads win, and zero is returned if every stick is inside that
                // range.
                if (currentPadState[i].ThumbSticks.Left.LengthSquared() > 0.01f)
                {
                    retVec = currentPadState[i].ThumbSticks.Left;
                    break;
                }
            }
            return retVec;
        }

        /// <summary>
        /// Gets a right thumbstick movement in a vector.
        /// </summary>
        /// <returns>A positional vector of two floats (x, y)</returns>
        public Vector2 RightThumbStick(PlayerIndex player)
        {
            return currentPadState[(int)player].ThumbSticks.Right;
        }

        /// <summary>
        /// Gets a right thumbstick movement in a vector.
        /// </summary>
        /// <returns>A positional vector of two floats (x, y)</returns>
        public Vector2 RightThumbStick(int player)
        {
            return currentPadState[player].ThumbSticks.Right;
        }

        /// <summary>
        /// Gets a right thumbstick movement in a vector.
        /// </summary>
        /// <returns>A positional vector of two floats (x, y)</returns>
        public Vector2 RightThumbStick()
        {
            Vector2 retVec = Vector2.Zero;
            for (int i = 0; i < 4; i++)
            {
                // Same 0.1-magnitude threshold and pad order as the left stick.
                if (currentPadState[i].ThumbSticks.Right.LengthSquared() > 0.01f)
                {
                    retVec = currentPadState[i].ThumbSticks.Right;
                    break;
                }
            }
            return retVec;
        }

        /// <summary>
        /// Gets a right trigger value.
        /// </summary>
        /// <param name="player">The playerindex to query on.</param>
        /// <returns>The value in a float, representing the position of the trigger button.</returns>
        public float RightTrigger(PlayerIndex player)
        {
            return currentPadState[(int)player].Triggers.Right;
        }

        /// <summary>
        /// Gets a right trigger value.
        /// </summary>
        /// <param name="player">The playerindex to query on.</param>
        /// <returns>The value in a float, representing the position of the trigger button.</returns>
        public float RightTrigger(int player)
        {
            return currentPadState[player].Triggers.Right;
        }

        /// <summary>
        /// Gets a right trigger value of the first player pulling it.
        /// </summary>
        /// <returns>The value in a float, representing the position of the trigger button.</returns>
        public float RightTrigger()
        {
            float retVal = 0f;
            for (int i = 0; i < 4; i++)
            {
                // float.Epsilon is the smallest positive float, so any nonzero pull counts. The
                // first pad in order wins, and 0 is returned if none is pulled.
                if (currentPadState[i].Triggers.Right > float.Epsilon)
                {
                    retVal = currentPadState[i].Triggers.Right;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Gets a left trigger value.
        /// </summary>
        /// <param name="player">The playerindex to query on.</param>
        /// <returns>The value in a float, representing the position of the trigger button.</returns>
        public float LeftTrigger(PlayerIndex player)
        {
            return currentPadState[(int)player].Triggers.Left;
        }

        /// <summary>
        /// Gets a left trigger value.
        /// </summary>
        /// <param name="player">The playerindex to query on.</param>
        /// <returns>The value in a float, representing the position of the trigger button.</returns>
        public float LeftTrigger(int player)
        {
            return currentPadState[player].Triggers.Left;
        }

        /// <summary>
        /// Gets a left trigger value of the first player pulling it.
        /// </summary>
        /// <returns>The value in a float, representing the position of the trigger button.</returns>
        public float LeftTrigger()
        {
            float retVal = 0f;
            for (int i = 0; i < 4; i++)
            {
                // Same rule as the right trigger: first nonzero pad wins, otherwise 0.
                if (currentPadState[i].Triggers.Left > float.Epsilon)
                {
                    retVal = currentPadState[i].Triggers.Left;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// The mouse position.
        /// </summary>
        public Vector2 MousePosition
        {
            get { return mousePosition; }
            set
            {
                // This setter moves the real cursor at once, unlike SetMousePosition, which
                // applies on each Update.
                mousePosition = value;
                Mouse.SetPosition((int)mousePosition.X, (int)mousePosition.Y);

                // MouseState is a struct, so it is passed by ref for the write to land in the
                // stored field rather than a copy.
                InputHelper.SetPrivateMemberValueType<MouseState, int>(ref currentMouseState, "_x", (int)mousePosition.X);
                InputHelper.SetPrivateMemberValueType<MouseState, int>(ref currentMouseState, "_y", (int)mousePosition.Y);
                // Both states get the same position, so MousePositionDelta reads zero until the
                // next Update.
                InputHelper.SetPrivateMemberValueType<MouseState, int>(ref previousMouseState, "_x", (int)mousePosition.X);
                InputHelper.SetPrivateMemberValueType<MouseState, int>(ref previousMouseState, "_y", (int)mousePosition.Y);

            }
        }

        /// <summary>
        /// Delta of mouse position.
        /// </summary>
        public Vector2 MousePositionDelta
        {
            get
            {
                // This is recomputed on every get, and the field is only reused storage. For
                // example, previous X 100 and current X 130 give 30.
                mousePositionDelta.X = (float)currentMouseState.X - (float)previousMouseState.X;
                mousePositionDelta.Y = (float)currentMouseState.Y - (float)previousMouseState.Y;
                return mousePositionDelta;
            }
        }

        /// <summary>
        /// Gets the mouse scroll wheel delta from last frame.  Usually -1 or 1.
        /// </summary>
        /// <returns></returns>
        public float ScrollWheelDelta
        {
            get
            {
                // ScrollWheelValue is cumulative, and the clamp keeps only the direction. A change
                // of +240 returns 1, -120 returns -1, and no scroll returns 0.
                return MathHelper.Clamp(currentMouseState.ScrollWheelValue - previousMouseState.ScrollWheelValue, -1, 1);
            }
        }

        /// <summary>
        /// Returns true when a mouse button was pressed this frame.
        /// </summary>
        /// <param name="mb">The mouse handler button to check.</param>
        /// <returns></returns>
        public bool IsMouseButtonPress(MouseHandlerButton mb)
        {
            // Mouse press edge: down in the current state, released in the previous one.
            return IsMouseButtonDown(mb) && IsMouseButtonState(mb, ButtonState.Released, ref previousMouseState);
        }

        /// <summary>
        /// Returns true when a mouse button was released this frame.
        /// </summary>
        /// <param name="mb">The mouse handler button to check.</param>
        /// <returns></returns>
        public bool IsMouseButtonRelease(MouseHandlerButton mb)
        {
            // Mouse release edge: up now, pressed in the previous state.
            return IsMouseButtonUp(mb) && IsMouseButtonState(mb, ButtonState.Pressed, ref previousMouseState);
        }

        /// <summary>
        /// Returns true when a mouse button is currently pressed down.
        /// </summary>
        /// <param name="mb">The mouse handler button to check.</param>
        /// <returns></returns>
        public bool IsMouseButtonDown(MouseHandlerButton mb)
        {
            return IsMouseButtonState(mb, ButtonState.Pressed, ref currentMouseState);
        }

        /// <summary>
        /// Returns true when a mouse button is currently up.
        /// </summary>
        /// <param name="mb">The mouse handler button to check.</param>
        /// <returns></returns>
        public bool IsMouseButtonUp(MouseHandlerButton mb)
        {
            return IsMouseButtonState(mb, ButtonState.Released, ref currentMouseState);
        }

        /// <summary>
        /// The state is passed by ref so the struct is not copied per call.
        /// </summary>
        bool IsMouseButtonState(MouseHandlerButton mb, ButtonState state, ref MouseState mouseState)
        {
            switch(mb)
            {
                case MouseHandlerButton.LeftButton:
                    return mouseState.LeftButton == state;
                case MouseHandlerButton.MiddleButton:
                    return mouseState.MiddleButton == state;
                case MouseHandlerButton.RightButton:
                    return mouseState.RightButton == state;
                case MouseHandlerButton.XButton1:
                    return mouseState.XButton1 == state;
                case MouseHandlerButton.XButton2:
                    return mouseState.XButton2 == state;
                default:
                    // An unlisted button value makes both the down and up tests false.
                    return false;
            }
        }

        /// <summary>
        /// Checks for a key press.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns></returns>
        public bool IsKeyPress(Keys key)
        {
            // Key press edge, true for one update only.
            return currentKeyState.IsKeyDown(key) && previousKeyState.IsKeyUp(key);
        }

        /// <summary>
        /// Checks for a key release.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns></returns>
        public bool IsKeyRelease(Keys key)
        {
            return currentKeyState.IsKeyUp(key) && previousKeyState.IsKeyDown(key);
        }

        /// <summary>
        /// Tests in a key is down.
        /// </summary>
        /// <param name="key">The keyboard key to test.</param>
        /// <returns></returns>
        public bool IsKeyDown(Keys key)
        {
            return currentKeyState.IsKeyDown(key);
        }

        /// <summary>
        /// Tests in a key is up.
        /// </summary>
        /// <param name="key">The keyboard key to test.</param>
        /// <returns></returns>
        public bool IsKeyUp(Keys key)
        {
            return currentKeyState.IsKeyUp(key);
        }

        /// <summary>
        /// Grabs all the last frames pressed keys.
        /// </summary>
        /// <returns></returns>
        public Keys[] GetLastPressedKeys()
        {
            // These are the keys held as of the previous update, not keys newly pressed.
            return previousKeyState.GetPressedKeys();
        }

        /// <summary>
        /// Grabs all the this frames pressed keys.
        /// </summary>
        /// <returns></returns>
        public Keys[] GetCurrentPressedKeys()
        {
            return currentKeyState.GetPressedKeys();
        }

        /// <summary>
        /// Returns the mouse rectangle.
        /// </summary>
        /// <returns></returns>
        public Rectangle GetMouseRectangle()
        {
            return RectangleUtil.FromVector2(MousePosition, 1, 1);
        }

        /// <summary>
        /// Gets the current mouse activity with a given rectangle.
        /// </summary>
        /// <param name="rectangle">The rectangle to test for.</param>
        /// <returns></returns>
        public MouseIntersection GetMouseIntersection(Rectangle rectangle)
        {
            Rectangle mouseRect = GetMouseRectangle();
            // Contains(Rectangle) needs the whole mouse rectangle inside. OverDown checks whether
            // the left button is held, not whether it was just pressed.
            if (rectangle.Contains(mouseRect))
            {
                if (IsMouseButtonDown(MouseHandlerButton.LeftButton))
                {
                    return MouseIntersection.OverDown;
                }
                return MouseIntersection.Over;
            }
            return MouseIntersection.Out;
        }

        /// <summary>
        /// The touch collection is static, so every instance shares the last TouchPanel read made
        /// by any Update.
        /// </summary>
        TouchCollection IInputManager.TouchCollection
        {
            get { return TouchCollection; }
        }

        #endregion
    }
}
