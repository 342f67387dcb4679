using Microsoft.Xna.Framework;
namespace Nucleus
{
    public static class ByteUtil
    {
        /// <summary>
        /// Linearly interpolates between two values.
        /// </summary>
        /// <param name="value1">Source value.</param>
        /// <param name="value2">Destination value.</param>
        /// <param name="amount">Value between 0 and 1 indicating the weight of value2.</param>
        /// <returns>Interpolated value.</returns>
        public static byte Lerp(byte value1, byte value2, float amount)
        {
            // Amount is not clamped; a value outside 0..1 can leave the byte range, and the cast
            // then gives a wrapped or unspecified result. Example: Lerp(0, 200, 0.5f) gives 100.
            return (byte)(value1 + (value2 - value1) * amount);
        }
    }
}
