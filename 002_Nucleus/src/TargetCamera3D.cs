using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;

namespace Nucleus
{
    /// <summary>
    /// Look-at camera; the projection, view and frustum are rebuilt on every Draw from the current
    /// properties.
    /// </summary>
    public class TargetCamera3D : BaseControl, ICamera3D, IOrtographicCapableCamera
    {
        public ActorControl PositionActor { get; set; }


        public Vector3 Up { get; set; }


        public Vector3 Position { get; set; }


        public Vector3 Target { get; set; }

        public Matrix View { get; set; }


        protected Matrix projection;

        public Matrix Projection
        {
            get { return projection; }
            set { projection = value; }
        }

        protected float nearPlane = 1;

        protected float farPlane = 1000;

        protected float fov = MathHelper.ToRadians(45);

        public TargetCamera3D()
        {
            NearPlane = 1;
            FarPlane = 1000;
            Up = Vector3.Up;
            Frustum = new BoundingFrustum(Matrix.Identity);
        }

        public float NearPlane
        {
            get { return nearPlane; }
            set 
            {
                nearPlane = value;
            }
        }

        public float FarPlane
        {
            get { return farPlane; }
            set
            {
                farPlane = value;
            }
        }

        public float FoV
        {
            get { return fov; }
            set 
            {
                fov = value;
            }
        }

        public override void Draw()
        {
            Core core = Core.Instance;
            GraphicsDevice device = core.GraphicsDevice;

            // Custom aspect ratio, or the one of the viewport.
            float aspectRatio = AspectRatio ??
                        Core.Instance.GraphicsDevice.Viewport.AspectRatio;

            // The orthographic size is in world units equal to pixels unless
            // OrtographicViewportSize overrides it.
            if (Ortographic)
            {
                // Custom custom Viewport size ?
                if (OrtographicViewportSize == null)
                {
                    Viewport viewport = device.Viewport;

                    projection = Matrix.CreateOrthographic(
                         viewport.Width, viewport.Height,
                         this.nearPlane, this.farPlane);
                }
                else
                {
                    Point vponSize = (Point)OrtographicViewportSize;

                    projection = Matrix.CreateOrthographic(
                     vponSize.X, vponSize.Y,
                     this.nearPlane, this.farPlane);
                }
            }
            else
            {
                // Short cut for projection creation
                CameraUtil.GetProjectionMatrix(ref fov, ref aspectRatio, ref nearPlane, ref farPlane, out projection);
            }

            // Create the view matrix
            this.View = Matrix.CreateLookAt(Position, Target, Up);

            // Create the BoundingFrustrum which contains the view Matrix.
            this.Frustum.Matrix = View * Projection;

            // Store to avoid calculating it many times in a frame in Rendering pipeline
            FarPlaneSquared = FarPlane * FarPlane;

            base.Draw();
        }

        public bool Ortographic { get; set; }

        /// <summary>
        /// If matrices are calculated with ortographic projection,
        /// it can be that a custom viewport size is needed.
        /// If its null, its getting viewport size from the graphics device.
        /// </summary>
        /// <value>
        /// The size of the ortographic viewport.
        /// </value>
        public Point? OrtographicViewportSize { get; set; }

        public float? AspectRatio { get; set; }
        public BoundingFrustum Frustum { get; set; }
        public float FarPlaneSquared { get; protected set; }
    }
}
