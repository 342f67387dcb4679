using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace Nucleus
{
    /// <summary>
    /// Describes a character of a Nucleus font, with its place in the font atlas and some additional info.
    /// </summary>
    public class NucleusFontChar
    {
        /// <summary>
        /// The rectangle of this character in the font atlas.
        /// </summary>
        public Rectangle SourceRect;
        /// <summary>
        /// Applies some offset to the y axis, to the text, if a character has a custom offset, it will apply the custom char offset + this one.
        /// </summary>
        public float OffsetY;



        public NucleusFontChar(Rectangle r, float offsetY)
        {
            this.SourceRect = r;
            this.OffsetY = offsetY;
        }

        public NucleusFontChar() { }

    }
}
