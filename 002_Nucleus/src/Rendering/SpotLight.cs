using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Represents a 3D SpotLight (worldwide).
    /// </summary>
    public class SpotLight : IShadowableLight
    {
        public float VSMLightBleeding = 0.35f;

        public ShadowType ShadowType
        {
            get;
            set;
        }
        public float Intensity
        {
            get;
            set;
        }
        public Vector3 Color
        {
            get;
            set;
        }
        public Vector3 Position
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets the direction the spotlight is facing.
        /// </summary>
        private Vector3 direction;
        public Vector3 Direction
        {
            get { return direction; }
            set
            {
                // The direction is always stored normalized, so a zero vector gives NaN
                // components.
                direction = Vector3.Normalize(value);
            }
        }
        public float InnerCone
        {
            get;
            set;
        }
        public float OuterCone
        {
            get;
            set;
        }
        public float Range
        {
            get;
            set;
        }

        #region IPicked Members

        public object PickingTag
        {
            get;
            set;
        }
        #endregion

        #region Shadow related data
        public IShadowData ShadowData
        {
            get;
            set;
        }
        /// <summary>
        /// The first view matrix (outer cone). This view matrix is looking from the light
        /// in the direction of the cone, also containing information about light position
        /// and rotation.
        /// </summary>
        public Matrix View
        {
            get;
            set;
        }

        /// <summary>
        /// The first projection matrix (outer cone). Handles FOV, aspect, and clipping planes.
        /// </summary>
        public Matrix Projection
        {
            get;
            set;
        }
        public float BlurAmount
        {
            get;
            set;
        }
        public Vector3 Up
        {
            get;
            set;
        }
        #endregion

        public SpotLight()
        {
            InnerCone = MathHelper.ToRadians(10);
            OuterCone = MathHelper.ToRadians(15);
            Intensity = 1;
            this.Color = Vector3.One;
            this.Range = 20;
            this.BlurAmount = 2;

        }

        /// <summary>
        /// Gets the bounding sphere of this light.
        /// </summary>
        /// <returns>The bounding sphere of this light.</returns>
        public BoundingSphere GetSphere()
        {
            // The sphere is centred halfway along the range. Radius is Range/√2, so a Range of 20
            // gives about 14.14.
            return new BoundingSphere()
            {
                Center = Position + (Direction * (Range / 2)),
                Radius = Range / (float)Math.Sqrt(2),
            };
        }

        public Cone3D GetCone()
        {
            Cone3D cone = new Cone3D();

            float H = Range;
            // The cone angle is in radians, measured from the axis to the cone's side.
            float O = OuterCone;

            float Result = (float)Math.Tan(O) * H;

            cone.BaseRadius = Result;
            cone.Position = Position;
            cone.Target = Position + (Direction * Range);

            return cone;
        }

        /// <summary>
        /// A fixed cap of 4 that does not depend on the device.
        /// </summary>
        public static int QueryMaxShadowLayers()
        {
            return 4;
        }

        /// <summary>
        /// Query how many layers of shadows can logically exist.
        /// </summary>
        /// <param name="resolution">The resolution of the shadow layers (Ex: 1024x1024 is 1024).</param>
        /// <returns></returns>
        public static int QueryMaxShadowLayers(int resolution)
        {
                // Assumes two rows of layers. A resolution of 1024 under Reach gives 2*2 = 4.
                return QueryMaxShadowLayersOnLine(resolution) * 2;
        }

        public static int QueryMaxShadowLayersOnLine(int resolution)
        {
            var device = Core.Instance.GraphicsDevice;

            if (device.GraphicsProfile == GraphicsProfile.Reach)
            {
                // Reach caps the map at 2048 per row and other profiles at 4096. A resolution of 0
                // throws DivideByZero.
                return 2048 / resolution;
            }
            else
            {
                return 4096 / resolution;
            }
        }
    }
}
