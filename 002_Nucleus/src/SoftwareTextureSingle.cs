/*
 * Holds a width-by-height grid of floats in one flat array, with every value starting at zero;
 * Dispose drops the array reference.
 */
namespace Nucleus
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    public class SoftwareTextureSingle : IDisposable
    {
        public float[] Data { get; protected set; }
        public int Width { get; protected set; }
        public int Height { get; protected set; }

        public SoftwareTextureSingle(int width, int height)
        {
            Width = width;
            Height = height;
            Data = new float[width * height];
        }

        #region IDisposable Members

        public void Dispose()
        {
            Data = null;
        }

        #endregion
    }
}
