/*
 * Base for 3D cameras: it keeps position, target, view and projection state, and delegates
 * position and orientation to a child ActorControl that the constructor creates and registers.
 * View is never computed here; it starts as identity and is assigned from outside. Update rebuilds
 * Projection from the field of view, aspect ratio and clip planes, caches the squared far plane
 * and the rotation matrix, and then sets the frustum from View * Projection, so View should be
 * current before Update runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    [NSerialize]
    public abstract class CameraBase3D : BaseControl, ICamera3D
    {
        #region ICamera Members

        protected Vector3 target;
        /// <summary>
        /// Null means Update uses the graphics device viewport's aspect ratio on every call.
        /// </summary>
        Nullable<float> aspectRatio;
        protected Matrix projection;
        protected float nearPlane;
        protected float farPlane;
        protected float fov = MathHelper.ToRadians(45f);
        public CameraBase3D()
        {
            NearPlane = 1f;
            FarPlane = 1000f;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
            fov = MathHelper.ToRadians(45f);
            Frustum = new BoundingFrustum(Matrix.Identity);
            // Position reads and writes go through this actor, so replacing PositionActor also
            // replaces where the camera position is stored.
            PositionActor = new ActorControl();
            AddControl(PositionActor);
        }

        public virtual ActorControl PositionActor
        {
            get;
            set;
        }

        public virtual Vector3 Position
        {
            get 
            {
                return PositionActor.Position;
            }
            set
            {
                // OldPosition changes only on a real move, so assigning the same value twice keeps
                // the last distinct position for Direction.
                if (PositionActor.Position != value)
                    OldPosition = PositionActor.Position;
                PositionActor.Position = value;
            }
        }

        public BoundingFrustum Frustum
        {
            get;
            set;
        }

        public virtual Vector3 Target 
        {
            get 
            {
                // While the actor's timeline has played an animation, the target is one unit ahead
                // of the actor along its orientation, and the stored target is ignored.
                if(PositionActor.TimeLine.PlayedAnimation)
                    return PositionActor.Position + Vector3.Transform(Vector3.Forward,PositionActor.Orientation);
                return target;
            }
            set { target = value; }
        }

        public Vector3 OldPosition { get; set; }

        public Vector3 Rotation { get; set; }

        public virtual Vector3 Direction 
        {
            get 
            {
                // The result points from the target back to the camera; with a zero target it uses
                // the last movement step instead, which is zero if the camera never moved.
                if (Target != Vector3.Zero)
                    return Position - Target;
                return Position - OldPosition;
            }
        }

        public Vector3 Scale { get; set; }

        public Vector3 Velocity { get; set; }

        public float FoV
        {
            get
            {
                return this.fov;
            }
            set
            {
                this.fov = value;
            }
        }

        public Matrix View { get; set; }

        public Nullable<float> AspectRatio
        {
            get
            {
                return this.aspectRatio;
            }
            set
            {
                this.aspectRatio = value;
            }
        }

        public Matrix Projection
        {
            get
            {
                return this.projection;
            }
            set
            {
                this.projection = value;
            }
        }

        public float NearPlane
        {
            get
            {
                return this.nearPlane;
            }
            set
            {
                this.nearPlane = value;
            }
        }

        public float FarPlane
        {
            get
            {
                return this.farPlane;
            }
            set
            {
                this.farPlane = value;
            }
        }

        public float FarPlaneSquared { get;protected set; }

        public Vector3 Up { get; set; }

        public Matrix RotationMatrix { get; set; }

        public uint ID { get; set; }

        public Vector3 Unproject(Vector3 screenSpace)
        {
            GraphicsDevice device=Core.Instance.GraphicsDevice;
            Viewport viewport = device.Viewport;
            // Maps the pixel to normalized device coordinates with Y flipped; for an 800x600
            // viewport at the origin, pixel (400, 300) becomes (0, 0) and depth MinDepth becomes
            // 0.
            Vector4 pos = new Vector4(
                    (((screenSpace.X - viewport.X) / viewport.Width) * 2f - 1f),
                    -(((screenSpace.Y - viewport.Y) / viewport.Height) * 2f - 1f),
                    (screenSpace.Z - viewport.MinDepth) / (viewport.MaxDepth - viewport.MinDepth),
                    1f);

            Matrix invProgAsp = Matrix.Invert(this.Projection);
            Matrix invCam = Matrix.Invert(this.View);

            Vector4 vect1 = Vector4.Transform(pos, invProgAsp);
            Vector4 vect2 = Vector4.Transform(vect1, invCam);

            Vector3 pos2 = new Vector3(vect2.X, vect2.Y, vect2.Z);
            // Dividing by W completes the perspective divide that the inverse projection leaves
            // undone.
            pos2 /= vect2.W;
            return pos2;
        }

        public override void Update()
        {
            base.Update();
            this.Projection = CameraUtil.GetProjectionMatrix(fov, AspectRatio ?? Core.Instance.GraphicsDevice.Viewport.AspectRatio, NearPlane, FarPlane);
            FarPlaneSquared = FarPlane * FarPlane;
            RotationMatrix = MatrixUtil.CreateRotationMatrix(Rotation);

            Frustum.Matrix = View * Projection;
        }

        #endregion
    }
}
