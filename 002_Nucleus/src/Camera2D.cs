using Microsoft.Xna.Framework;
using Nucleus.Physics3D;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;

namespace Nucleus
{
    /// <summary>
    /// Camera class to draw 2D stuff.
    /// </summary>
    public class Camera2D : BaseControl,
        ICamera2D
    {
        public void GetPosition3(out Vector3 position)
        {
            position = this.Position3;
        }
        /// <summary>
        /// A method form of the Position3 setter, used for the ICamera2D side.
        /// </summary>
        public void SetPosition3(Vector3 value)
        {
            this.Position3 = value;
        }

        /// <summary>
        /// The camera position.
        /// </summary>
        public Vector3 Position3
        {
            get;
            set;
        }

        /// <summary>
        /// The camera position.
        /// </summary>
        public Vector2 Position
        {
            // X and Y are packed with Distance in Position3, so setting Position keeps the zoom.
            get
            {
                return new Vector2(Position3.X, Position3.Y);
            }
            set
            {
                Position3 = new Vector3(value.X, value.Y, Position3.Z);
            }
        }

        /// <summary>
        /// The camera zoom distance.
        /// </summary>
        public float Distance
        {
            // Z is the zoom, and Draw uses it as a uniform scale.
            get { return Position3.Z; }
            set
            {
                Position3 = new Vector3(Position3.X, Position3.Y, value);
            }
        }


        /// <summary>
        /// The camera world matrix.
        /// </summary>
        public Matrix World
        {
            get;
            protected set;
        }

        /// <summary>
        /// The camera inversed world matrix.
        /// </summary>
        public Matrix InverseWorld
        {
            get;
            protected set;
        }

        /// <summary>
        /// Camera rotation (degrees). Be careful when using this together with
        /// Tag==tagIDPlayer, it should not be rotated to work properly with
        /// touch/mouse handler.
        /// </summary>
        public float DegreesRotation
        {
            get { return MathHelper.ToDegrees(this.RotationRadians); }
            set { RotationRadians = MathHelper.ToRadians(value); }
        }

        /// <summary>
        /// Camera rotation (radians). Be careful when using this together with
        /// Tag==tagIDPlayer, it should not be rotated to work properly with
        /// touch/mouse handler.
        /// </summary>
        public float RotationRadians
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a new camera 2D instance.
        /// </summary>
        public Camera2D()
        {
            // Z starts at 1 so the first World matrix is not scaled to zero, which Invert could
            // not undo.
            Position3 = new Vector3(0, 0, 1);
        }

        /// <summary>
        /// The matrices are only rebuilt here, so World and InverseWorld lag behind changes until
        /// the next Draw. A Distance of 0 gives a singular World.
        /// </summary>
        public override void Draw()
        {
            this.World = MatrixUtil.CreateWorldMatrix(Matrix.CreateScale(Position3.Z),
                        Matrix.CreateRotationZ(RotationRadians),
                        Matrix.CreateTranslation(new Vector3(Position3.X, Position3.Y, 0)));
            InverseWorld = Matrix.Invert(World);
        }
    }
}
