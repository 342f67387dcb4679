/*
 * Drives the arc-ball camera from the mouse each Update: free movement (with SetMousePosition) or
 * right-drag orbits, middle-drag pans Target in the camera's plane, and the scroll wheel changes
 * Distance. All changes are scaled by elapsed seconds and only reach View on the next Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public class InputArcBallCamera3D : ArcBallCamera3D
    {
        public InputArcBallCamera3D()
        {
            Speed = 1;
            Sensitivity = .1f;
            ZoomSpeed = 10;

        }

        public int Speed { get; set; }
        public float Sensitivity { get; set; }
        public bool SetMousePosition { get; set; }

        public float ZoomSpeed { get; set; }

        public override void Update()
        {
            IInputManager input = Core.Instance.InputManager;

            float elapsedTime = Core.Instance.GameTime.ElapsedSeconds();

            if (SetMousePosition)
            {
                var graphics = Core.Instance.GraphicsDevice.Viewport;
                // Recentres the mouse each frame so the delta read below measures movement since
                // the last recentre.
                Core.Instance.InputManager.SetMousePosition =
                    new Vector2(graphics.Width / 2, graphics.Height / 2);
            }
            Vector2 delta = input.MousePositionDelta;
            if (SetMousePosition)
            {
                Vector3 offset = new Vector3();
                // Horizontal motion yaws (Y) and vertical motion pitches (X); in this mode yaw
                // follows the mouse's sign, whereas right-drag below inverts it.
                offset.Y += delta.X;
                offset.X += delta.Y;
                RotationRadians += offset * elapsedTime * Sensitivity;
            }
            else if (input.IsMouseButtonDown(MouseHandlerButton.RightButton))
            {
                Vector3 offset = new Vector3();
                offset.Y -= delta.X;
                offset.X += delta.Y;
                RotationRadians += offset * elapsedTime * Sensitivity;
            }
            if (input.IsMouseButtonDown(MouseHandlerButton.MiddleButton))
            {
                Vector3 panTranslation = new Vector3();

                // Pan uses the RotationMatrix from the previous Draw, so it moves along the
                // screen's current left and up axes.
                panTranslation += delta.X * elapsedTime * RotationMatrix.Left;
                panTranslation -= delta.Y * elapsedTime * RotationMatrix.Up;
                Target += panTranslation * Speed;
            }

            float wheel = Core.Instance.InputManager.ScrollWheelDelta;
            // A positive wheel delta zooms in, e.g. delta 120 over 1/60 s with ZoomSpeed 10
            // reduces Distance by 20.
            Distance -= wheel * elapsedTime * ZoomSpeed;
            base.Update();
        }
    }
}
