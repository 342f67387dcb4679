/*
 * Four render targets with a helper that adds up their sizes as reported by
 * DefaultRenderManager2D.CalculateTexture2DSize.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    public class GBuffer
    {
        public RenderTarget2D Color, Depth, Normal, Lights;

        /// <summary>
        /// The constructor leaves all four targets null; they are assigned through the public
        /// fields.
        /// </summary>
        public GBuffer()
        {


        }

        public ulong GetSizeInBytes()
        {
            ulong color = DefaultRenderManager2D.CalculateTexture2DSize(Color);
            ulong depth = DefaultRenderManager2D.CalculateTexture2DSize(Depth);
            ulong normal = DefaultRenderManager2D.CalculateTexture2DSize(Normal);
            ulong lights = DefaultRenderManager2D.CalculateTexture2DSize(Lights);
            return color + depth + normal + lights;
        }
    }
}
