/*
 * Holds a texture decoded from a stream at a chosen resolution and can decode it again at another
 * resolution, disposing the previous texture first. The stream and its reader stay held for later
 * Resize calls.
 */
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;

namespace Nucleus
{
    /// <summary>
    /// Texture that scales on demand
    /// </summary>
    public class OnDemandTexture : INDisposable
    {
        public Texture2D Texture { get; protected set; }
        public Stream Stream { get; protected set; }
        protected BinaryReader Reader;

        public OnDemandTexture(Stream stream, int resolution)
        {
            Stream = stream;
            Reader = new BinaryReader(stream);
            Texture = NucleusTexture2DProcessor.Read(Reader, resolution);
        }

        public void Resize(int resolution)
        {
            if (Texture != null && !Texture.IsDisposed)
                Texture.Dispose();
            Texture = NucleusTexture2DProcessor.Read(Reader, resolution);
        }

        public bool IsDisposed
        {
            // Also reports disposed when no texture was read; Dispose frees only the texture, not
            // Stream or Reader.
            get { return Texture == null || Texture.IsDisposed; }
        }

        public void Dispose()
        {
            if (Texture != null && !Texture.IsDisposed)
                Texture.Dispose();
        }
    }
}
