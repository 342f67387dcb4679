namespace Nucleus
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Nucleus.Rendering;

    public static class MouseExtensions
    {
        /// <summary>
        /// The ray starts at the near plane under the cursor and points toward the far plane; world
        /// is passed to Unproject, so an identity world gives world-space coordinates.
        /// </summary>
        public static Ray GetRay(this MouseState mouseState, Matrix world)
        {
            GraphicsDevice graphicsDevice = Core.Instance.GraphicsDevice;
            ICamera3D camera = Core.Instance.CameraManager.Camera3D;

            // These lines will get us the mouse's X and Y coordinates, respectivley.
            int farthestMouseX = mouseState.X;
            int farthestMouseY = mouseState.Y;

            // This vector is created using the mouse's X and Y coordinates only.
            // Notice that its Z coordinate is zero for now.
            // This is because mouseVector is not in 3D space, yet.
            var mousePositionNear = new Vector3(farthestMouseX, farthestMouseY, 0);

            // We'll create a similar vector, but with its Z coordinate as far away from the camera as possible.
            var mousePositionFarthest = new Vector3(farthestMouseX, farthestMouseY, 1);

            // These two methods supplied by GraphicsDevice will change the mouse vectors from 2D->3D space.   
            Vector3 targetPosition, farPosition;
            // Unproject turns depth 0 into a near-plane point and depth 1 into a far-plane point,
            // both in the space set by world.
            targetPosition = graphicsDevice.Viewport.Unproject(mousePositionNear, camera.Projection, camera.View, world);
            farPosition = graphicsDevice.Viewport.Unproject(mousePositionFarthest, camera.Projection, camera.View,
                world);

            // By now, the mouseVector3D coordinates are set, so we subtract to find the camera's ray.
            var mouseRay = farPosition - targetPosition;

            // Finally, we'll normalize  the ray to create the last piece of the Ray.
            mouseRay.Normalize();

            // With the position and direction of the camera's ray, we can create a new Ray
            return new Ray(targetPosition, mouseRay);
        }
    }
}
