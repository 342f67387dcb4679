using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// A wrapper around the Color[] data of a Texture2D
    /// </summary>
    public class SoftwareTextureColor : IDisposable
    {
        /// <summary>
        /// The color array
        /// </summary>
        public Color[] Data { get; protected set; }
        /// <summary>
        /// The width of this texture
        /// </summary>
        public int Width { get; protected set; }
        /// <summary>
        /// The height of this texture
        /// </summary>
        public int Height { get; protected set; }

        /// <summary>
        /// Constructor instance. Allocates a new Color array of size "width x height".
        /// </summary>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public SoftwareTextureColor(int width, int height)
        {
            this.Width = width;
            this.Height = height;

            // No check on the sizes: zero gives an empty array, and a negative product throws when
            // the array is created.
            this.Data = new Color[width * height];
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose this intance. Allocates "Data" to null
        /// </summary>
        public void Dispose()
        {
            // Dispose only drops the array reference; Width and Height keep their values, and Data
            // is null for any later access.
            this.Data = null;
        }

        #endregion

        /// <summary>
        /// Make a SoftwareTextureColor from a Texture2D
        /// </summary>
        /// <param name="tex">The Texture2D</param>
        /// <returns>The SoftwareTextureColor</returns>
        public static SoftwareTextureColor FromTexture2D(Texture2D tex)
        {
            // Only SurfaceFormat.Color textures are taken, because GetData<Color> needs the
            // element size to match the surface format.
            if (tex.Format != SurfaceFormat.Color)
                throw new NotSupportedException();

            SoftwareTextureColor result = new SoftwareTextureColor(tex.Width, tex.Height);
            // This reads only the top mip level, which is exactly Width x Height pixels and so
            // fills the allocated array.
            tex.GetData<Color>(result.Data);

            return result;
        }
    }
}
