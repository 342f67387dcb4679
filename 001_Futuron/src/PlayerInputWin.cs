/*
 * Reads keyboard and mouse into a fresh PlayerState on each call, and returns that empty state
 * while Enabled is false. W or S set forward or backward acceleration. Any movement adds a Run
 * action and no movement adds a None action. A released left, middle or right mouse button adds
 * Attack, Special1 or Special2.
 */
using System;
using System.Linq;
using Nucleus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Input = Nucleus.InputManager;

namespace Futuron
{
    /// <summary>
    /// PlaerInput.
    /// </summary>
    public class PlayerInputWin : IPlayerInput
    {
        public float HorizontalAngle
        {
            get;
            set;
        }
        public bool Enabled
        {
            get;
            set;
        }
        /// <summary>
        /// Creates the default player input
        /// </summary>
        public PlayerInputWin()
        {
            Enabled = true;
        }
        /// <summary>
        /// Retrieves the player state from controles and stored parameters and clears the state if acordingly.
        /// </summary>
        public PlayerState GetState()
        {
            PlayerState state = new PlayerState();
            if (Enabled)
            {
                var im = Core.Instance.InputManager;
                var acce = Vector2.Zero;

                // W wins when both W and S are held, and only S sets Backward. X stays 0 here, so
                // acceleration is (0, 1), (0, -1) or zero.
                if (im.IsKeyDown(Keys.W))
                    acce.Y = 1;
                else if (im.IsKeyDown(Keys.S))
                {
                    acce.Y = -1;
                    state.Backward = true;
                }

                state.HorizontalAcceleration = acce;

                //Running
                float mag = Math.Abs(acce.X) + Math.Abs(acce.Y);
                if (mag > 0.00)
                    state.MovementState.ActionCollection.AddAction(ActionControlEnum.Run);
                else
                    state.MovementState.ActionCollection.AddAction(ActionControlEnum.None);


                // Normalizing makes WalkingSpeed 1 whenever a key is held and 0 otherwise; the mag
                // check avoids normalizing a zero vector, which would yield NaN.
                Vector2 nac = mag > 0.00 ? Vector2.Normalize(state.HorizontalAcceleration) : Vector2.Zero;

                state.WalkingSpeed = nac.Length();


                // Only one mouse action is added per call, with left taking priority over middle,
                // and middle over right.
                if (Core.Instance.InputManager.IsMouseButtonRelease(MouseHandlerButton.LeftButton))
                {
                    state.MovementState.ActionCollection.AddAction(ActionControlEnum.Attack);
                }
                else if (Core.Instance.InputManager.IsMouseButtonRelease(MouseHandlerButton.MiddleButton))
                {
                    state.MovementState.ActionCollection.AddAction(ActionControlEnum.Special1);
                }
                else if (Core.Instance.InputManager.IsMouseButtonRelease(MouseHandlerButton.RightButton))
                {
                    state.MovementState.ActionCollection.AddAction(ActionControlEnum.Special2);
                }

            }

            return state;
        }
    }


}
