using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Blurs a render target in place with a separable Gaussian: a horizontal pass into a scratch
    /// target, then a vertical pass back. Each tap is the source drawn with SpriteBatch, shifted
    /// by whole texels and added in with its weight, so no custom shader is needed.
    /// </summary>
    public class GaussianBlur
    {
        /// <summary>
        /// Adds each tap's colour, already scaled by its weight, to what the target holds.
        /// </summary>
        private static readonly BlendState SumBlend = new BlendState()
        {
            ColorSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One,
            AlphaDestinationBlend = Blend.One
        };

        private SpriteBatch spriteBatch;

        /// <summary>
        /// Creates the blur on the engine's graphics device.
        /// </summary>
        public GaussianBlur()
        {
            this.spriteBatch = new SpriteBatch(Core.Instance.GraphicsDevice);
            this.BlurAmount = 2.0f;
        }

        /// <summary>
        /// The standard deviation of the Gaussian, in texels. Taps reach twice this far on each
        /// side.
        /// </summary>
        public float BlurAmount { get; set; }

        /// <summary>
        /// True once the graphics resources are gone, for example after a device reset; the
        /// owner then makes a new blur.
        /// </summary>
        public bool IsDisposed
        {
            get { return this.spriteBatch.IsDisposed; }
        }

        /// <summary>
        /// Blurs target in place, using blurTarget (same size) for the horizontal pass. Leaves
        /// target bound as the render target.
        /// </summary>
        /// <param name="blurTarget">The scratch target.</param>
        /// <param name="target">The target to blur.</param>
        public void BlurTexture(RenderTarget2D blurTarget, RenderTarget2D target)
        {
            int radius = (int)Math.Ceiling(Math.Abs(this.BlurAmount) * 2.0f);
            byte[] weights = this.ComputeWeights(radius);

            this.DrawPass(target, blurTarget, weights, radius, Vector2.UnitX);
            this.DrawPass(blurTarget, target, weights, radius, Vector2.UnitY);
        }

        /// <summary>
        /// Gaussian weights for the taps -radius..radius, as bytes summing to 255. Rounding the
        /// running total keeps the sum exact.
        /// </summary>
        private byte[] ComputeWeights(int radius)
        {
            float sigma = Math.Abs(this.BlurAmount);
            float[] raw = new float[radius * 2 + 1];
            float total = 0;

            for (int i = -radius; i <= radius; i++)
            {
                raw[i + radius] = (float)Math.Exp(-(i * i) / (2.0f * sigma * sigma));
                total += raw[i + radius];
            }

            byte[] weights = new byte[raw.Length];
            float running = 0;
            int previous = 0;
            for (int i = 0; i < raw.Length; i++)
            {
                running += raw[i];
                int rounded = (int)Math.Round(running / total * 255.0f);
                weights[i] = (byte)(rounded - previous);
                previous = rounded;
            }

            return weights;
        }

        /// <summary>
        /// Draws source into destination once per tap, offset along direction.
        /// </summary>
        private void DrawPass(Texture2D source, RenderTarget2D destination, byte[] weights, int radius, Vector2 direction)
        {
            GraphicsDevice device = this.spriteBatch.GraphicsDevice;

            device.SetRenderTarget(destination);
            device.Clear(Color.Transparent);

            this.spriteBatch.Begin(SpriteSortMode.Immediate, SumBlend, SamplerState.PointClamp,
                DepthStencilState.None, RasterizerState.CullNone);

            for (int i = -radius; i <= radius; i++)
            {
                byte w = weights[i + radius];
                if (w == 0)
                {
                    continue;
                }

                this.spriteBatch.Draw(source, direction * i, new Color(w, w, w, w));
            }

            this.spriteBatch.End();
        }
    }
}
