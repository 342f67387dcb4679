using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    /// <summary>
    /// A directional light, that approximates the 'extreme' distance
    /// </summary>
    public class DirectionalLight : IShadowableLight
    {
        ShadowType type;
        /// <summary>
        /// Shadow type of the light
        /// </summary>
        public ShadowType ShadowType
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Light intensity
        /// </summary>
        public float Intensity
        {
            get;
            set;
        }

        private Vector3 direction;
        /// <summary>
        /// Direction of the light
        /// </summary>
        public Vector3 Direction
        {
            get
            {
                return direction;
            }
            set
            {
                // Stored normalized, so Direction always has length 1; a zero vector yields NaN
                // components.
                direction = Vector3.Normalize( value );
            }
        }

        /// <summary>
        /// Color of the light
        /// </summary>
        public Vector3 Color
        {
            get;
            set;
        }

        /// <summary>
        /// An object that can be used to identify this light when selected
        /// </summary>
        public object PickingTag
        {
            get;
            set;
        }

        /// <summary>
        /// Shadow layer count
        /// </summary>
        public int ShadowLayers
        {
            get;
            set;
        }

        public Matrix View
        {
            get;
            set;
        }

        public Matrix Projection
        {
            get;
            set;
        }

        public float Range
        {
            get;
            set;
        }

        public Vector3 LightPosition
        {
            get;
            set;
        }

        public float BlurAmount
        {
            get;
            set;
        }

        /// <summary>
        /// Default for reducing light bleeding in variance shadow maps.
        /// </summary>
        public float VSMLightBleeding = 0.35f;

        IShadowData shadowData;
        public IShadowData ShadowData
        {
            get
            {
                return shadowData;
            }
            set
            {
                shadowData = value;
            }
        }

        /// <summary>
        /// Defaults: white light at full intensity, one shadow layer, blur of 2.
        /// </summary>
        public DirectionalLight()
        {
            Color = Vector3.One;
            Intensity = 1;
            ShadowLayers = 1;
            BlurAmount = 2f;
        }

        /// <summary>
        /// The max number of layers, take caution because this is quite a performance intensive
        /// </summary>
        /// <param name="resolution"></param>
        public static int QueryMaxShadowLayers( int resolution )
        {
            // Twice the per-row count, e.g. 2048 / 512 = 4 per row on Reach, so 8 layers.
            return QueryMaxShadowLayersOnLine( resolution ) * 2;
        }

        /// <summary>
        /// The max number of layers, take caution because this is quite a performance intensive
        /// </summary>
        /// <param name="resolution"></param>
        public static int QueryMaxShadowLayersOnLine( int resolution )
        {
            // Reach devices are treated as limited to a 2048-wide shadow texture and HiDef as
            // 4096; the result counts how many layers of the given resolution fit on one row. A
            // resolution of zero throws.
            GraphicsDevice device = Core.Instance.GraphicsDevice;
            if ( device.GraphicsProfile == GraphicsProfile.Reach )
            {
                return 2048 / resolution;
            }
            else
            {
                return 4096 / resolution;
            }
        }
    }
}
