using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// A 2D bitmap font read from a .nf file: one greyscale atlas texture and the place of each
    /// character in it. SpritebatchDrawer draws it and MeasureString measures it the same way:
    /// each character advances by its width plus 2 pixels, a space by SpaceWidth, and a new line
    /// goes LineHeight down.
    /// </summary>
    public class NucleusFont : INDisposable
    {
        /// <summary>
        /// Advance added after each character's width, as SpritebatchDrawer draws it.
        /// </summary>
        private const int CharSpacing = 2;

        /// <summary>
        /// The name, space width and line spacing of the font.
        /// </summary>
        public NucleusFontInfo FontInfo { get; protected set; }

        /// <summary>
        /// The font atlas.
        /// </summary>
        public Texture2D Texture { get; protected set; }

        /// <summary>
        /// Each character's rectangle in the atlas and its offset below the baseline.
        /// </summary>
        public Dictionary<char, NucleusFontChar> Characters { get; protected set; }

        /// <summary>
        /// Distance from the top of a line to its baseline: the greatest height of a character
        /// above its offset.
        /// </summary>
        public float LineHeight { get; protected set; }

        public bool IsDisposed { get; protected set; }

        public NucleusFont(NucleusFontInfo fontInfo, Texture2D texture, Dictionary<char, NucleusFontChar> characters, float lineHeight)
        {
            FontInfo = fontInfo;
            Texture = texture;
            Characters = characters;
            LineHeight = lineHeight;
        }

        /// <summary>
        /// Width of the widest line and LineHeight times the number of lines. Characters the font
        /// lacks take no space.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            float width = 0f;
            float lineWidth = 0f;
            int lines = 1;

            for (int i = 0; i < text.Length; i++)
            {
                char character = text[i];
                NucleusFontChar chara;

                if (Characters.TryGetValue(character, out chara))
                {
                    lineWidth += chara.SourceRect.Width + CharSpacing;
                }
                else if (character == ' ')
                {
                    lineWidth += FontInfo.SpaceWidth;
                }
                else if (character == '\n')
                {
                    lines++;
                    lineWidth = 0f;
                }

                if (lineWidth > width)
                {
                    width = lineWidth;
                }
            }

            return new Vector2(width, lines * LineHeight);
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                Texture.Dispose();
                IsDisposed = true;
            }
        }
    }
}
