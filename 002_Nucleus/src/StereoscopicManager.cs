/*
 * Renders the 3D scene twice, once per eye, into two render targets sized and placed by
 * StereoscopicUtil for the chosen layout, then draws both onto the back buffer. Initialize3D must
 * run before EndDraw because it creates the targets, and ShouldHandleRenderManagerDraw reports
 * whether it has. The right eye is drawn from the camera shifted sideways by DistanceBetweenEyes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;

namespace Nucleus
{
    /// <summary>
    /// the stereoscopic manager
    /// </summary>
    public class StereoscopicManager
    {
        public StereoscopicType StereoscopicType { get; protected set; }
        protected RenderTarget2D leftEye;
        protected RenderTarget2D rightEye;
        public float DistanceBetweenEyes = 0.2f;

        public Vector2 LeftEyeSize { get; protected set; }
        public Vector2 LeftEyePosition { get; protected set; }
        public Vector2 RightEyeSize { get; protected set; }
        public Vector2 RightEyePosition { get; protected set; }

        public bool Initialized { get; protected set; }

        /// <summary>
        /// called when the left eye needs to draw
        /// </summary>
        public event SetVoid OnDrawLeftEye;
        /// <summary>
        /// called when the right eye needs to draw
        /// </summary>
        public event SetVoid OnDrawRightEye;

        public StereoscopicManager()
        {
        }
        public void Initialize3D(StereoscopicType type)
        {
            // Frame sizes come from the viewport at the time of this call; a later viewport change
            // does not resize the targets.
            var size = Core.Instance.GraphicsDevice.Viewport;
            Vector2 leftEyeSize, leftEyePosition, rightEyeSize, rightEyePosition;
            StereoscopicUtil.GetFrames(size.Width, Core.Instance.GraphicsDevice.Viewport.Height, type, out leftEyeSize, out leftEyePosition, out rightEyeSize, out rightEyePosition);
            LeftEyeSize = leftEyeSize;
            LeftEyePosition = leftEyePosition;
            RightEyeSize = rightEyeSize;
            RightEyePosition = rightEyePosition;
            leftEye = new RenderTarget2D(Core.Instance.GraphicsDevice, (int)leftEyeSize.X, (int)leftEyeSize.Y);
            rightEye = new RenderTarget2D(Core.Instance.GraphicsDevice, (int)rightEyeSize.X, (int)rightEyeSize.Y);
            Initialized = true;
        }
        public bool ShouldHandleRenderManagerDraw()
        {
            return Initialized;
        }
        public void EndDraw()
        {
            var rm3D = Core.Instance.IrisRenderManager;
            var gD = Core.Instance.GraphicsDevice;
            var camera = Core.Instance.CameraManager.Camera3D;
            // The left eye uses the camera unchanged; each eye's event fires and then the 3D
            // render manager's EndDraw runs, both with that eye's target set.
            gD.SetRenderTarget(leftEye);
            if (OnDrawLeftEye != null)
                OnDrawLeftEye();
            rm3D.EndDraw();
            gD.SetRenderTarget(rightEye);
            var view = camera.View;
            var rotation = view.GetRotation();
            // Rotates the world right vector by the view's rotation to get the sideways direction;
            // the right eye keeps the same target, so both eyes look at one point.
            var offset = Vector3.Transform(Vector3.Right, MatrixUtil.CreateRotationMatrix(rotation));
            var matrix = Matrix.CreateLookAt(camera.Position + offset * DistanceBetweenEyes, camera.Target, camera.Up);
            // The view and frustum are replaced and not restored, so after EndDraw the camera
            // keeps the right-eye view.
            camera.View = matrix;
            camera.Frustum.Matrix = camera.View * camera.Projection;
            if (OnDrawRightEye != null)
                OnDrawRightEye();
            rm3D.EndDraw();
            // draw final
            gD.SetRenderTarget(null);
            var drawer = Core.Instance.RenderManager2D.Drawer;
            drawer.Begin();
            drawer.Draw(leftEye, LeftEyePosition, Color.White);
            drawer.Draw(rightEye, RightEyePosition, Color.White);
            drawer.End();
        }
    }
}
