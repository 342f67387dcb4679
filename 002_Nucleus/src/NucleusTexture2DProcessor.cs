using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// Reads Nucleus textures (.ntex), which hold one image at several resolutions. Layout: chars
    /// "NUKE" and "TEX2D", float version (at most 0.1), int level count, then per level, largest
    /// first: int width, int height and width * height colours as R, G, B, A bytes.
    /// </summary>
    public static class NucleusTexture2DProcessor
    {
        public const float Version = 0.1f;

        /// <summary>
        /// Reads the largest level.
        /// </summary>
        public static Texture2D Read(Stream stream)
        {
            return Read(new BinaryReader(stream), int.MaxValue);
        }

        /// <summary>
        /// Reads from the start of the reader's stream the largest level whose width and height fit
        /// in resolution, or the smallest level when none fits, so the same reader can be read again.
        /// </summary>
        public static Texture2D Read(BinaryReader reader, int resolution)
        {
            reader.BaseStream.Position = 0;
            reader.ReadNucleusHeader();

            if (new string(reader.ReadChars(5)) != "TEX2D")
            {
                throw new System.Exception("Wrong header, not a Nucleus Texture File.");
            }

            if (reader.ReadSingle() > Version)
            {
                throw new System.Exception("File was saved with a newer version. Cannot load.");
            }

            int levels = reader.ReadInt32();
            for (int i = 0; i < levels; i++)
            {
                int width = reader.ReadInt32();
                int height = reader.ReadInt32();
                if ((width > resolution || height > resolution) && i < levels - 1)
                {
                    reader.BaseStream.Seek((long)width * height * 4, SeekOrigin.Current);
                    continue;
                }

                byte[] bytes = reader.ReadBytes(width * height * 4);
                Color[] colors = new Color[width * height];
                for (int c = 0; c < colors.Length; c++)
                {
                    colors[c] = new Color(bytes[c * 4], bytes[c * 4 + 1], bytes[c * 4 + 2], bytes[c * 4 + 3]);
                }

                Texture2D texture = new Texture2D(Core.Instance.GraphicsDevice, width, height);
                texture.SetData(colors);
                return texture;
            }
            return null;
        }
    }
}
