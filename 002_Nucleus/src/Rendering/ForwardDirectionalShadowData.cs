using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Data needed to hold the shadow data for a directional light.
    /// </summary>
    public class ForwardDirectionalShadowData : IShadowData
    {
        /// <summary>
        /// Start location of each frustum.
        /// </summary>
        public Vector2[] Locations;

        /// <summary>
        /// All the frustrums split distances.
        /// </summary>
        public float[] SplitDistances;

        /// <summary>
        /// All operations matrixes.
        /// </summary>
        public Matrix[] Matrixes;

        /// <summary>
        /// The frustrum used.
        /// </summary>
        public BoundingFrustum Frustum;

        /// <summary>
        /// The frustrum corners.
        /// </summary>
        public Vector3[] Corners;

        /// <summary>
        /// The shadow map target.
        /// </summary>
        public RenderTarget2D Target;

        /// <summary>
        /// The blurred target.
        /// </summary>
        public RenderTarget2D BlurTarget;

        /// <summary>
        /// How many layers of shadow this data has.
        /// </summary>
        public int Layers { get; protected set; }

        /// <summary>
        /// The resolution of the shadow map texture.
        /// </summary>
        public int Resolution;

        public int LayerSize;

        public ForwardDirectionalShadowData(int layers, int resolution)
        {
            this.Resolution = resolution;

            // The layer cap depends on the resolution and the graphics profile.
            var queryed = DirectionalLight.QueryMaxShadowLayers(resolution);

            if (layers < 1)
            {
                throw new ArgumentException("Layers cannot be less or equal to 0!", "layers");
            }
            if (layers > queryed)
            {
                throw new ArgumentException("Layers cannot be bigger than " + queryed, "layers");
            }

            this.Layers = layers;

            this.Locations = new Vector2[layers];
            // There is one more split than there are layers, so layer f covers the range from
            // SplitDistances[f] to SplitDistances[f+1].
            this.SplitDistances = new float[layers + 1];
            this.Matrixes = new Matrix[layers];

            var width = Core.Instance.IrisRenderManager.RenderTargetManager.MaxRenderTargetSize.X;

            int x = 0;
            int y = 0;

            // This is integer division. 1024/3 gives 341.
            LayerSize = resolution / layers;

            #region Setup data

            var fraction = 1.0 / layers;

                for (int f = 0; f < layers; f++)
                {
                    // Once a row reaches the widest render target size, packing starts again at
                    // the next row down.
                    if (x >= width)
                    {
                        x = 0;
                        y += resolution;
                    }

                    // Integer division turns pixels into tile indices: x=2048 with resolution 1024
                    // gives tile 2.
                    Vector2 loc = new Vector2((x / resolution), (y / resolution));

                    Locations[f] = loc;

                    x += resolution;

                    // Splits are spaced evenly. With 4 layers they fall at 0, 0.25, 0.5 and 0.75,
                    // and the final split is forced to 1 below.
                    var distance = f * fraction;
                    SplitDistances[f] = (float)distance;
                }

                SplitDistances[SplitDistances.Length - 1] = 1;
                #endregion

            #region Data Managment
            //Target difinition
            Target = new RenderTarget2D(
                        Core.Instance.GraphicsDevice, resolution, resolution, false, SurfaceFormat.Rg32, DepthFormat.Depth24Stencil8);

            BlurTarget = new RenderTarget2D(
                        Core.Instance.GraphicsDevice, resolution, resolution, false, SurfaceFormat.Rg32, DepthFormat.Depth24Stencil8);

            Frustum = new BoundingFrustum(Matrix.Identity);
            Corners = new Vector3[8];
            #endregion
        }


        public bool IsValid
        {
            get { return true; }
        }

        public void Dispose()
        {
            if (Target != null) Target.Dispose();
            if (BlurTarget != null) BlurTarget.Dispose();
        }
    }
}
