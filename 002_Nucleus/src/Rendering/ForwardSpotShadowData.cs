using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Nucleus default shadow data implementation, made for the forward renderer.
    /// </summary>
    public class ForwardSpotShadowData : IShadowData
    {

        public bool IsValid
        {
            get
            {
                // Valid only when both targets exist and neither has been disposed; one missing
                // target is enough to make the data invalid.
                if ((this.BlurTarget != null && this.BlurTarget.IsDisposed) == true || (this.ShadowTarget != null && this.ShadowTarget.IsDisposed) == true || this.BlurTarget == null || this.ShadowTarget == null)
                    return false;
                return true;
            }
        }
        //this one will blur the shadow target
        public RenderTarget2D BlurTarget;
        //this one will be the basis for the shadow
        public RenderTarget2D ShadowTarget;

        public ForwardSpotShadowData(RenderTarget2D blur, RenderTarget2D shadow)
        {
            this.BlurTarget = blur;
            this.ShadowTarget = shadow;
        }

        #region Disposable

        /// <summary>
        /// This object owns both targets; either may be null or already disposed without error.
        /// </summary>
        public void Dispose()
        {
            if (this.BlurTarget != null && !this.BlurTarget.IsDisposed)
            {
                this.BlurTarget.Dispose();
            }
            if (this.ShadowTarget != null && !this.ShadowTarget.IsDisposed)
            {
                this.ShadowTarget.Dispose();
            }
        }

        #endregion

    }
}
