/*
 * Color helpers: fixed colour constants, per-channel arithmetic and a random opaque colour, plus a
 * plain four-byte struct.
 */
using System;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public static class ColorUtil
    {
        public static Color Red { get { return new Color(1f, 0f, 0f); } }
        public static Color Blue { get { return new Color(0f, 0f, 1f); } }
        public static Color Green { get { return new Color(0f, 1f, 0f); } }
        public static Color Yellow { get { return new Color(1f, 1f, 0f); } }
        public static Color Pink { get { return new Color(1, 0.7529412f, 0.79607844f); } }

        /// <summary>
        /// Byte channels are summed as ints and the Color constructor clamps at 255, so 200 + 100
        /// gives 255; alpha keeps its default opaque value.
        /// </summary>
        public static Color Add(Color color1, Color color2)
        {
            return new Color(color1.R + color2.R, color1.G + color2.G, color1.B + color2.B);
        }

        public static Color AddWithAlpha(Color color1, Color color2)
        {
            return new Color(color1.R + color2.R, color1.G + color2.G, color1.B + color2.B, color1.A + color2.A);
        }

        public static Color ModifyAlpha(Color color, byte alpha)
        {
            return new Color(color.R, color.G, color.B, alpha);
        }

        /// <summary>
        /// Channels are multiplied as floats in the 0..1 range, so 0.5 times 0.5 gives 0.25.
        /// </summary>
        public static Color Multiply(Color color1, Color color2)
        {
            Vector4 vec1 = color1.ToVector4();
            Vector4 vec2 = color2.ToVector4();

            return new Color(vec1.X * vec2.X, vec1.Y * vec2.Y, vec1.Z * vec2.Z, vec1.W * vec2.W);
        }

        /// <summary>
        /// Alpha is not set, so every random colour is fully opaque.
        /// </summary>
        public static Color Random()
        {
            return new Color((byte)RandomUtil.Next(0, 256), (byte)RandomUtil.Next(0, 256), (byte)RandomUtil.Next(0, 256));
        }
    }

    /// <summary>
    /// Holds four bytes with no behaviour of its own.
    /// </summary>
    public struct byte4
    {
        public byte A;
        public byte B;
        public byte C;
        public byte D;

        public byte4(byte a, byte b, byte c, byte d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }
    }
}
