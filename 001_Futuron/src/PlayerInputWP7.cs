/*
 * Turns the virtual left thumbstick and the gameplay action buttons into a new PlayerState on each
 * GetState call. The stick gives the facing angle, the movement vector and the Directional and Run
 * actions, or None when it is centred. The attack and two special actions come from
 * GameplayUIs.Current.ActionGroup. When Enabled is false, a default PlayerState is returned
 * unchanged.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus;
using Futuron.UI.Gameplay;

namespace Futuron
{
    public class PlayerInputWP7 : IPlayerInput
    {

        #region IPlayerInput Members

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

        public PlayerInputWP7()
        {
            Enabled = true;
        }

        public PlayerState GetState()
        {
            PlayerState state = new PlayerState();
            if (Enabled)
            {
                var vT = Core.Instance.InputManager.VirtualThumbsticks;
                // Atan2(X, Y) measures the angle from the stick's +Y axis: (0,1) gives 0 and (1,0)
                // gives π/2.
                state.HorizontalRotation = (float)Math.Atan2(vT.LeftThumbstick.X, vT.LeftThumbstick.Y);
                if (vT.LeftThumbstick.Y != 0 || vT.LeftThumbstick.X != 0)
                {
                    state.MovementState.ActionCollection.AddAction(ActionControlEnum.Directional);
                }

                Vector2 accel = vT.LeftThumbstick;
                // The sum of absolute components only separates a centred stick from a moved one:
                // (0.3,-0.4) gives 0.7.
                var magnitude = Math.Abs(accel.X) + Math.Abs(accel.Y);
                if (magnitude > 0)
                {
                    state.HorizontalAcceleration = new Vector2(accel.X, accel.Y);
                    state.MovementState.ActionCollection.AddAction(ActionControlEnum.Run);
                }
                else
                {
                    state.MovementState.ActionCollection.AddAction(ActionControlEnum.None);
                }
                // With an idle stick, HorizontalAcceleration stays zero and WalkingSpeed is 0
                // (normalizing a zero vector would give NaN); otherwise it is 1 however far the
                // stick is pushed.
                var vector2Normalized = magnitude > 0 ? Vector2.Normalize(state.HorizontalAcceleration) : Vector2.Zero;
                state.WalkingSpeed = vector2Normalized.Length();
                // GameplayUIs.Current must exist while input is enabled. Each pressed button adds
                // its own action, so one state can carry several.
                if (GameplayUIs.Current.ActionGroup.IsKeyDownActionButton)
                {
                    state.MovementState.ActionCollection.AddAction(ActionControlEnum.Attack);
                }
                if (GameplayUIs.Current.ActionGroup.IsKeyDownSpecialButton1)
                {
                    state.MovementState.ActionCollection.AddAction(ActionControlEnum.Special1);
                }
                if (GameplayUIs.Current.ActionGroup.IsKeyDownSpecialButton2)
                {
                    state.MovementState.ActionCollection.AddAction(ActionControlEnum.Special2);
                }
            }
            return state;
        }

        #endregion
    }
}
