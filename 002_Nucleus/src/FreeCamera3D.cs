/*
 * A free-flying 3D camera that rebuilds its projection, orientation, view matrix and culling
 * frustum from plain settable fields each time Draw runs. Position, RotationRadians (pitch in X,
 * yaw in Y), the clip planes, the field of view and the orthographic switch are set between
 * frames. Draw then derives RotationMatrix, Target, Up, View and the frustum from them, in that
 * order. Until the next Draw, the matrices and Target still reflect the earlier settings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Nucleus
{
    public class FreeCamera3D : BaseControl, ICamera3D, IOrtographicCapableCamera, IWorldCamera
    {
        #region Fields

		protected Matrix projection;
        /// <summary>
        /// Stored in radians; the default equals 45 degrees, about 0.785.
        /// </summary>
        protected float fov = MathHelper.ToRadians(45f);
        protected float nearPlane;
        protected float farPlane;
        protected Vector3 position;
        private Vector3 rotationRadians;

	    public ActorControl PositionActor{get;set;}
	    public Matrix View { get; set; }
        public Matrix Projection {
            get { return projection; }
            set { projection = value; }
        }
        public BoundingFrustum Frustum { get; set; }
        public Matrix RotationMatrix { get; set; }
        public float FarPlaneSquared { get; protected set; }
        /// <summary>
        /// Rotation is applied before translation, so anything placed with this matrix turns about
        /// its own origin and then sits at Position; it uses the RotationMatrix from the last Draw.
        /// </summary>
        public Matrix WorldMatrix { get { return RotationMatrix * Matrix.CreateTranslation(position); } }
        /// <summary>
        /// When null, Draw falls back to the viewport's ratio; for example, an 800 by 600 viewport
        /// gives about 1.333.
        /// </summary>
        public float? AspectRatio { get; set; }
        public float NearPlane {
            get { return nearPlane; }
            set { nearPlane = value; }
        }

        public float FarPlane {
            get { return farPlane; }
            set { farPlane = value; }
        }

        public float FoV {
            get { return fov; }
            set { fov = value; }
        }

        public Vector3 Position {
            get { return position; }
            set { position = value; }
        }

        public Vector3 Target { get; set; }

        public Vector3 RotationRadians {
            get { return rotationRadians; }
            set { rotationRadians = value; }
        }

        /// <summary>
        /// Converts on every access; the stored value is always RotationRadians.
        /// </summary>
        public Vector3 DegreesRotation {
            get { return Vector3Util.ToDegrees(RotationRadians); }
            set { RotationRadians = Vector3Util.ToRadians(value); }
        }

        #endregion

        /// <summary>
        /// Constructs a new camera. Default values:
        /// NearPlane = 1
        /// FarPlane = 1000
        /// FoV = 45
        /// </summary>
        public FreeCamera3D() : base(StringUtil.GetUniqueString("aaaaaacamera"))
        {
            NearPlane = 1;
            FarPlane = 1000;
			
			// Gives Frustum an identity placeholder, so it is not null before the first Draw sets
			// its matrix.
			Frustum = new BoundingFrustum(Matrix.Identity);
        }
		public Vector3 Up { get; set; }
        public override void Draw()
        {
            var manager=Core.Instance;
            GraphicsDevice device = manager.GraphicsDevice;
            var aspectRatio = AspectRatio ?? device.Viewport.AspectRatio;
            if(Ortographic )
            {
                if(OrtographicViewportSize == null )
                {
                    // With no explicit size, the orthographic volume spans the viewport in pixels,
                    // so an 800 by 600 viewport shows 800 by 600 world units.
                    Matrix.CreateOrthographic(device.Viewport.Width, device.Viewport.Height, nearPlane, farPlane, out projection);
                } else {
                    Matrix.CreateOrthographic(OrtographicViewportSize.Value.X, OrtographicViewportSize.Value.Y, nearPlane, farPlane, out projection);
                }
            } else {
                CameraUtil.GetProjectionMatrix(ref fov, ref aspectRatio, ref nearPlane, ref farPlane, out projection);
            }

			// Refreshed on every Draw, so a FarPlane change shows up here only after the next
			// Draw.
			FarPlaneSquared = FarPlane * FarPlane;
            // X rotation is applied before Y, so the camera pitches about its side axis and then
            // yaws about world Y; the Z component of RotationRadians is not used here.
            RotationMatrix = Matrix.CreateRotationX(RotationRadians.X) * Matrix.CreateRotationY(RotationRadians.Y);

            // Target sits one unit ahead of Position along the rotated forward (-Z) axis; with
            // zero rotation at the origin, it is (0,0,-1).
            var target = Vector3.Forward;
            target = Vector3.Transform(target, RotationMatrix);
            target = Position + target;
            Target = target;

            // Up is rotated with the same matrix, so the view tilts with the pitch instead of
            // staying on world up.
            var up = Vector3.Up;
            Up = Vector3.Transform(up, RotationMatrix);

			#region Update Camera's View Matrix
			View=Matrix.CreateLookAt(Position, Target, Up);
			#endregion
			
			#region Update the camera's frustum for culling
			// Must follow the View and Projection updates above, or culling would use the previous
			// frame's matrices.
			Frustum.Matrix=View*Projection;
			#endregion
		}

        #region IOrtographic capable camera
            public bool Ortographic { get; set; }
            public Point? OrtographicViewportSize { get; set; }
        #endregion
    }
}
