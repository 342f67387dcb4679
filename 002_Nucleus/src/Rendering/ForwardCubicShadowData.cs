/*
 * Wraps one cube render target for shadows and reports it valid only while the target exists and
 * is not disposed. Dispose releases the target once; later calls find it disposed and do nothing.
 */
namespace Nucleus.Rendering
{
    public class ForwardCubicShadowData : IShadowData
    {
        public bool IsValid
        {
            get
            {
                return this.RenderTarget != null && !this.RenderTarget.IsDisposed;
            }
        }
        public Microsoft.Xna.Framework.Graphics.RenderTargetCube RenderTarget;

        public ForwardCubicShadowData(Microsoft.Xna.Framework.Graphics.RenderTargetCube cube)
        {
            RenderTarget = cube;
        }


        #region Disposable

        public void Dispose()
        {
            if (this.RenderTarget != null && !this.RenderTarget.IsDisposed)
            {
                this.RenderTarget.Dispose();
            }

        }

        #endregion

    }
}
