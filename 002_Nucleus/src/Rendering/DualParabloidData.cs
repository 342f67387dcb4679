/*
 * Owns a front and a back render target as one shadow data item. It is valid while neither target
 * has been disposed, and disposing it releases both.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Nucleus;

namespace Nucleus.Rendering
{
    public class DualParabloidData : IShadowData, IDisposable
    {
        public RenderTarget2D Front;
        public RenderTarget2D Back;

        public bool IsValid
        {
            get { return !Front.IsDisposed && !Back.IsDisposed; }
        }

        public DualParabloidData(RenderTarget2D front, RenderTarget2D back)
        {
            this.Front = front;
            this.Back = back;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Each target is checked first, so a second call to Dispose does not dispose either
            // target again.
            if (!Front.IsDisposed) Front.Dispose();
            if (!Back.IsDisposed) Back.Dispose();
        }

        #endregion
    }
}
