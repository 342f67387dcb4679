/*
 * Orbit camera: each Draw rebuilds the projection, turns RotationRadians into a rotation matrix,
 * places Position at Distance along that matrix's Forward from Target, and derives View and the
 * frustum from the result. Callers change Target, RotationRadians or Distance, but View,
 * Projection and Frustum only reflect those changes after the next Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public class ArcBallCamera3D : BaseControl, ICamera3D
    {
        public ActorControl PositionActor { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public BoundingFrustum Frustum { get; set; }
        public Matrix RotationMatrix { get; set; }
        public float? AspectRatio { get; set; }
        public float NearPlane { get; set; }
        public float FarPlane { get; set; }
        public float FarPlaneSquared { get; protected set; }
        /// <summary>
        /// Specifies the camera's Field of View(FoV) in Radians.
        /// </summary>
        public float FoV { get { return fov; } set { fov = value; } } private float fov = MathHelper.ToRadians(45f);

        public Vector3 Position { get; set; }
        public Vector3 Target { get; set; }
        public Vector3 RotationRadians { get { return rotationRadians; } set { rotationRadians = value; } }
        private Vector3 rotationRadians;
        public Vector3 DegreesRotation { get { return Vector3Util.ToDegrees(RotationRadians); } set { RotationRadians = Vector3Util.ToRadians(value); } }

        public float Distance = 4f;

        public ArcBallCamera3D()
        {
            NearPlane = 1f;
            FarPlane = 1000f;
            // The frustum object is created once and kept; Draw replaces its matrix each frame
            // instead of allocating a new one.
            Frustum = new BoundingFrustum(View * Projection);
            Target = new Vector3(0,0.5f,0);
        }

        public Vector3 Up { get; set; }

        public override void Draw()
        {
            // An explicit AspectRatio wins; null falls back to the current viewport's ratio, e.g.
            // 1280x720 gives about 1.78.
            var aspectRatio = (AspectRatio ?? Core.Instance.GraphicsDevice.Viewport.AspectRatio);
            Projection = CameraUtil.GetProjectionMatrix(fov, aspectRatio, NearPlane, FarPlane);
            
            //	Calculate the matrix for rotation around the origin
            RotationMatrix = Matrix.CreateRotationX(RotationRadians.X) * Matrix.CreateRotationY(RotationRadians.Y);
            // With zero rotation this is (0,0,-1), so with Distance 4 and Target (0,0.5,0) the
            // camera sits at (0,0.5,-4), looking back toward Target.
            Vector3 cameraOriginalTarget = RotationMatrix.Forward;

            Position = Target + (cameraOriginalTarget * Distance);
            // Taking Up from the same rotation keeps it perpendicular to the viewing line, so
            // CreateLookAt stays well defined at any pitch.
            Up = RotationMatrix.Up;

            View = Matrix.CreateLookAt(Position, Target, Up);
            Frustum.Matrix = View * Projection;
        }
    }
}
