/*
 * Implements a third-person orbit camera that trails a Character. Each frame it turns mouse
 * movement into yaw and pitch and the scroll wheel into zoom. It then places itself on an orbit
 * around the character and aims at a point beside the character at its height. It also turns the
 * character to match the camera's yaw. While a timeline animation plays, it only rebuilds the view
 * from the current Position and Target.
 */
using Nucleus;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Futuron
{
    public class LookUpCamera : CameraBase3D, IWorldCamera
    {
        const float rotationSpeed = 0.3f;
        const float moveSpeed = 30.0f;
        const float scrollSpeed = 0.05f;

        public Character FollowObject { get; set; }
        /// <summary>
        /// Reference state that mouse deltas are measured against; it is only replaced when static
        /// mouse is on.
        /// </summary>
        MouseState originalMouse;
        MouseState currentMouse;
        /// <summary>
        /// The scroll wheel value is cumulative, so the last value is kept to get the change per
        /// frame.
        /// </summary>
        int lastScrollWheelValue;
        BoundingSphere Bounds;

        public float HeartPosition { get; set; }

        /// <summary>
        /// Starts below the 280 to 1200 clamp, so the first frame with any mouse change raises it
        /// to 280.
        /// </summary>
        float zoom = 80.0f;

        Matrix rotationMatrix;
        public Matrix WorldMatrix
        {
            // Rotates first, then translates to Position.
            get { return rotationMatrix * Matrix.CreateTranslation(Position); }
        }

        private bool enableStaticMouse = true;
        public bool StaticMouseEnabled
        {
            get { return enableStaticMouse; }
            set { enableStaticMouse = value; }
        }

        Vector3 oldPosition = Vector3.Zero;
        public LookUpCamera(Character followObject)
        {
            Velocity = new Vector3(5);
            Bounds = new BoundingSphere { Center = Vector3.Zero, Radius = 12 };

            FollowObject = followObject;

            originalMouse = Mouse.GetState();
            currentMouse = originalMouse;
            lastScrollWheelValue = originalMouse.ScrollWheelValue;

            HeartPosition = followObject.Height;

            NearPlane = 1;
        }

        public override void Update()
        {
            if (PositionActor.TimeLine.PlayedAnimation)
            {
                View = Matrix.CreateLookAt(Position, Target, Vector3.Up);
                return;
            }

            if (FollowObject != null)
            {
                // LeftControl toggles static mouse, while M below can only switch it off.
                if (Core.Instance.InputManager.IsKeyRelease(Keys.LeftControl))
                    enableStaticMouse = !enableStaticMouse;

                if (Core.Instance.InputManager.IsKeyRelease(Keys.M) && enableStaticMouse)
                        enableStaticMouse = !enableStaticMouse;

                GraphicsDevice device = Nucleus.Core.Instance.GraphicsDevice;
                // Elapsed time in seconds, which scales rotation so it does not depend on frame
                // rate.
                float time = (float)Core.Instance.GameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f;

                currentMouse = Mouse.GetState();
                if (currentMouse != originalMouse)
                {
                    Vector3 rotation = Rotation;
                    
                    float deltaX = (float)currentMouse.X - (float)originalMouse.X;
                    float deltaY = (float)currentMouse.Y - (float)originalMouse.Y;
                    // For example, a 10 pixel move right over 0.016 s lowers yaw by 0.3 * 10 *
                    // 0.016 = 0.048.
                    rotation.X -= rotationSpeed * deltaX * time;
                    rotation.Y += rotationSpeed * deltaY * time;


                        // Limits pitch to the range -2.0 to 0.7.
                        if (rotation.Y < -2.0f)
                            rotation.Y = -2.0f;
                        if (rotation.Y > 0.7f)
                            rotation.Y = 0.7f;

                        // For example, a wheel change of +120 lowers zoom by 120 * 0.05 = 6 before
                        // the clamp.
                        zoom -= ((float)currentMouse.ScrollWheelValue - (float)lastScrollWheelValue) * scrollSpeed;
                        lastScrollWheelValue = currentMouse.ScrollWheelValue;
                        if (zoom < 280.0f)
                            zoom = 280.0f;
                        if (zoom > 1200.0f)
                            zoom = 1200.0f;

                        if (enableStaticMouse)
                        {
                            Viewport viewport = device.Viewport;

                            Mouse.SetPosition(viewport.Width / 2, device.Viewport.Height / 2);
                            // Re-reading the state after SetPosition makes the next frame's deltas
                            // relative to the centre.
                            originalMouse = Mouse.GetState();

                            // New yaw and pitch are committed only here, so with static mouse off
                            // only zoom changes.
                            Rotation = rotation;
                        }
                }

                // The orbit offset sits above and behind along -Z at distance zoom; at 280 it is
                // (0, 280, -280) before rotation.
                Vector3 cameraPosition = new Vector3(0.0f, zoom, -zoom);

                // Pitch is applied about X first, then yaw about Y.
                rotationMatrix = Matrix.CreateRotationX(Rotation.Y) * Matrix.CreateRotationY(Rotation.X);

                cameraPosition = Vector3.Transform(cameraPosition, rotationMatrix);
                FollowObject.Rotation = new Vector3(0, Rotation.X, 0);

                // The target shifts sideways in proportion to zoom; at zoom 280 that gives 14
                // units.
                float sideOffset = zoom / 20.0f;
                if (sideOffset < 2)
                    sideOffset = 2;
                
                Vector3 targetOffset = Vector3.Transform(new Vector3(-sideOffset, FollowObject.Height, 0), Matrix.CreateRotationY(Rotation.X));
                Target = FollowObject.Position + targetOffset;

                Position = FollowObject.Position + cameraPosition;

                
                Up = Vector3.Up;

                View = Matrix.CreateLookAt(Position, Target, Up);

            }
            base.Update();
        }

    }
}
