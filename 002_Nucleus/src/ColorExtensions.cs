/*
 * Converts XNA colors to and from hexadecimal text in alpha, red, green, blue order.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Globalization;
namespace Nucleus
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Writes two uppercase digits per channel in ARGB order: opaque red gives "#FFFF0000" with
        /// the hash and "FFFF0000" without.
        /// </summary>
        public static string ToHex(this Color color, bool includeHash)
        {
            string[] strs = new string[] { color.A.ToString("X2"), color.R.ToString("X2"), color.G.ToString("X2"), color.B.ToString("X2") };
            return (includeHash ? "#" : string.Empty) + string.Join(string.Empty, strs);
        }

        /// <summary>
        /// Eight digits set all four channels; six keep the alpha of White, which is 255. Any other
        /// length throws after parsing, and text that is not hex makes uint.Parse throw first.
        /// "#80FF0000" gives alpha 128 and red 255.
        /// </summary>
        public static Color ToColor(this string hexString)
        {
            //remove the # at the front
            if (hexString.StartsWith("#"))
            {
                hexString = hexString.Substring(1);
            }

            //parse.
            uint num = uint.Parse(hexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture);

            Color c = Color.White;
            if (hexString.Length == 8)
            {
                // Each shift brings one channel to the low byte, and the byte cast drops the rest.
                c.A = (byte)(num >> 0x18);
                c.R = (byte)(num >> 0x10);
                c.G = (byte)(num >> 0x8);
                c.B = (byte)num;
            }
            else if (hexString.Length == 6)
            {
                c.R = (byte)(num >> 0x10);
                c.G = (byte)(num >> 0x8);
                c.B = (byte)num;
            }
            else
            {
                throw new InvalidOperationException("Invald hex representation of an ARGB or RGB color value.");
            }
            return c;
        }
    }
}
