using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Nucleus
{
    /// <summary>
    /// A flying camera that can by default pitch and
    /// yaw using the mouse and can move using the
    /// WASD keys. W/S moves forward/backward the
    /// A/D keys strafes the camera (when facing
    /// forward only).
    /// </summary>    
    public class InputFreeCamera3D : FreeCamera3D
    {
        #region Properties

        /// <summary>
        /// How fast the camera moves
        /// </summary>
        public float Speed { get; set; }

        /// <summary>
        /// Mouse sensitivity
        /// </summary>
        public float Sensitivity { get; set; }

        /// <summary>
        /// Gets or sets whether mouse movement forces the mouse position to original center.
        /// If it's false, it expects the user to hold right mouse button in order to rotate.
        /// </summary>
        public bool SetMousePosition { get; set; }

        #endregion

        public InputFreeCamera3D() : base()
        {
            Speed = 1000;
            Sensitivity = 0.1f;
        }
        
        /// <summary>
        /// Movement is applied before rotation, so keys move along the previous frame's
        /// orientation.
        /// </summary>
        public override void Update()
        {
            //Get the moving direction by pressing the keys
            Vector3 moveDirection = Vector3.Zero;

            var im = Core.Instance.InputManager;

            if (im.IsKeyDown(Keys.Q))
                moveDirection += RotationMatrix.Up;
            if (im.IsKeyDown(Keys.Z))
                moveDirection += RotationMatrix.Down;
            if (im.IsKeyDown(Keys.W))
                moveDirection += RotationMatrix.Forward;
            if (im.IsKeyDown(Keys.S))
                moveDirection += RotationMatrix.Backward;
            if (im.IsKeyDown(Keys.A))
                moveDirection += RotationMatrix.Left;
            if (im.IsKeyDown(Keys.D))
                moveDirection += RotationMatrix.Right;

            // Normalizing keeps diagonal speed equal to straight speed; the zero check avoids
            // normalizing a zero vector into NaN.
            if (moveDirection != Vector3.Zero)
                moveDirection.Normalize();

            //Calculate the move distance for that direction
            float elapsed = Core.Instance.GameTime.ElapsedSeconds();
            // Scaling by elapsed seconds makes Speed units per second: 1000 * 0.016 s is about 16
            // units per frame at 60 fps.
            float distance = elapsed * Speed;
            Position += moveDirection * distance;

            //Rotate camera 
            if (SetMousePosition) {
                var vp = Core.Instance.GraphicsDevice.Viewport;

                // Recenters the cursor each frame so the mouse delta never hits the screen edge.
                Core.Instance.InputManager.SetMousePosition = new Vector2(vp.Width / 2, vp.Height / 2);
			}

            if (SetMousePosition) {
                // Y delta pitches and X delta yaws. The recentred delta runs from the moved cursor
                // back to the centre, so it is already negated.
                RotationRadians += new Vector3(im.MousePositionDelta.Y, im.MousePositionDelta.X, 0) * elapsed * Sensitivity;

            } else if (im.IsMouseButtonDown(MouseHandlerButton.RightButton)) {
                // In drag mode the delta follows the cursor, so it is negated here; Y delta
                // pitches and X delta yaws.
                RotationRadians -= new Vector3(im.MousePositionDelta.Y, im.MousePositionDelta.X, 0) * elapsed * Sensitivity;
            }

            // Called last so the base sees the updated position and rotation.
            base.Update();
        }
    }
}
