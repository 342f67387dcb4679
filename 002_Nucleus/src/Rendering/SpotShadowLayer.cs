/*
 * Owns one render target. IsValid reports whether it is set and not yet disposed, and Dispose
 * releases it, skipping a null or already disposed target, so a second Dispose call does nothing.
 */
namespace Nucleus.Rendering
{
    using System;
    using Microsoft.Xna.Framework.Graphics;

    public class SpotShadowLayer : IDisposable
    {
        public RenderTarget2D RenderTarget;

        public bool IsValid
        {
            get
            {
                return RenderTarget != null && !RenderTarget.IsDisposed;
            }
        }

        public SpotShadowLayer(RenderTarget2D target)
        {
            RenderTarget = target;
        }

        public void Dispose()
        {
            if (RenderTarget != null && !RenderTarget.IsDisposed)
            {
                RenderTarget.Dispose();
            }
        }
    }
}
