using System;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// Static string helpers.
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// Wraps the text at word boundaries to fit width, as StringExtensions.WrapText does.
        /// </summary>
        public static string WrapString(string text, float width, SpriteFont font)
        {
            return StringExtensions.WrapText(text, width, font);
        }

        /// <summary>
        /// The given name followed by a new GUID, so each call gives a different string.
        /// </summary>
        public static string GetUniqueString(string name)
        {
            return name + Guid.NewGuid().ToString();
        }
    }
}
