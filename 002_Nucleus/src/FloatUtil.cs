using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Globalization;

namespace Nucleus
{
    /// <summary>
    /// Class for extending the float/Single data type.
    /// </summary>
    public static class FloatUtil
    {
        /// <summary>
        /// Checks if two values are equal within a given precision rate.
        /// </summary>
        /// <param name="float1"></param>
        /// <param name="float2"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        public static bool AlmostEquals(this float float1, float float2, float precision)
        {
            // The comparison is inclusive, so a difference exactly equal to precision still counts
            // as equal; a negative precision makes every call false.
            return Math.Abs(float1 - float2) <= precision;
        }
        /// <summary>
        /// Unlike Math.Abs this never throws; NaN passes through unchanged because the comparison
        /// with zero is false.
        /// </summary>
        public static float Absolute(float value)
        {
            return value < 0 ? (-value) : value;
        }
        /// <summary>
        /// Calculates the average of all floats in the list/
        /// </summary>
        /// <param name="floats"></param>
        /// <returns></returns>
        public static float Average(List<float> floats)
        {
            // An empty list gives 0 / 0, so the result is NaN rather than an exception; a null
            // list throws.
            float v = 0;
            for (int i = 0; i < floats.Count; i++)
            {
                v += floats[i];
            }
            v /= floats.Count;
            return v;
        }
        /// <summary>
        /// The minimum is applied first, so when minValue exceeds maxValue the result is always
        /// maxValue.
        /// </summary>
        public static float Clamp(float value, float minValue, float maxValue)
        {
            if (value < minValue)
                value = minValue;
            if (value > maxValue)
                value = maxValue;
            return value;
        }
        /// <summary>
        /// Safe way to parse a string to a float.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static float Parse(string str)
        {
            // Invariant culture makes "1.5" parse the same on every device locale; a comma decimal
            // separator is not accepted and throws.
            return float.Parse(str, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Format a float in the wanted amount of decimal cases.
        /// </summary>
        /// <param name="fl"></param>
        /// <param name="decimalCases"></param>
        /// <returns></returns>
        public static string Format(float fl, int decimalCases)
        {
            // Digits are cut off, not rounded: 3.149 with 2 cases gives "3.14".
            var str = fl.ToString(CultureInfo.InvariantCulture);
            int index = str.IndexOf(".", StringComparison.InvariantCulture);
            // Whole numbers get zeros appended, so 5 with 2 cases gives "5.00"; with 0 cases the
            // result still ends in ".".
            if (index == -1)
            {
                var str2 = "";
                for (int i = 0; i < decimalCases; i++)
                {
                    str2 += "0";
                }
                return fl.ToString(CultureInfo.InvariantCulture) + "." + str2;
            }
            else
            {
                if (str.Length > index + decimalCases + 1)
                    str = str.Remove(index + decimalCases + 1);
            }
            return str;
        }
        /// <summary>
        /// Format a float in the wanted amount of decimal cases using scientific notation.
        /// </summary>
        /// <param name="fl"></param>
        /// <param name="decimalHouses"></param>
        /// <param name="scientificNotation"></param>
        /// <returns></returns>
        public static string Format(float fl, int decimalHouses, bool scientificNotation)
        {
            // The mantissa is found by dividing by ten until it is at most 10, so 12345 becomes
            // 1.2345 with exponent 4; values at or below 10, negatives included, keep exponent 0.
            float mantissa = fl;
            int scientificDecimalHouse = 0;
            while (mantissa > 10)
            {
                mantissa /= 10;
                scientificDecimalHouse++;
            }
            // Current culture is used here, so the separator may be a comma or a point; both are
            // searched.
            var str = mantissa.ToString(CultureInfo.CurrentCulture);
            int index = str.IndexOf(",", StringComparison.CurrentCulture);
            if (index == -1) index = str.IndexOf(".", StringComparison.CurrentCulture);
            // When the mantissa has no fraction the original value is returned unformatted and the
            // exponent is dropped, so 100 gives "100" rather than "10 pow 1".
            if (index == -1) return fl.ToString(CultureInfo.CurrentCulture);
            if (str.Length > index + decimalHouses + 1)
                str = str.Remove(index + decimalHouses + 1);
            if (scientificDecimalHouse > 0) return str + " 10 pow " + scientificDecimalHouse;
            return str;
        }

        /// <summary>
        /// Static method for running a simple linear interpolation between two numbers.
        /// </summary>
        /// <param name="value1">The initial value</param>
        /// <param name="value2">The point to interpolate towards</param>
        /// <param name="amount">From 0 to 1, determines the interpolation amount between both values</param>
        /// <returns>Float value which is linearly interpolated between both specified values</returns>
        public static float Lerp(float value1, float value2, float amount)
        {
            // Amount is not clamped; values outside 0 to 1 extrapolate past either end.
            return value1 + (value2 - value1) * amount;
        }
    }
    /// <summary>
    /// Extensions to use with bounding boxes.
    /// </summary>
    public static class BoundingBoxUtil
    {
        /// <summary>
        /// Starting from MaxValue and MinValue lets the first point set both bounds; the box lies
        /// flat at Z = 0.
        /// </summary>
        public static BoundingBox CreateFromPoints(Vector2 point1, Vector2 point2, Vector2 point3)
        {
            var min = new Vector2(float.MaxValue);
            var max = new Vector2(float.MinValue);
            min = Vector2.Min(min, point1);
            max = Vector2.Max(max, point1);

            min = Vector2.Min(min, point2);
            max = Vector2.Max(max, point2);

            min = Vector2.Min(min, point3);
            max = Vector2.Max(max, point3);
            return new BoundingBox(new Vector3(min, 0f), new Vector3(max, 0f));
        }
        public static BoundingBox CreateFromPoints(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            var min = new Vector3(float.MaxValue);
            var max = new Vector3(float.MinValue);
            min = Vector3.Min(min, point1);
            max = Vector3.Max(max, point1);

            min = Vector3.Min(min, point2);
            max = Vector3.Max(max, point2);

            min = Vector3.Min(min, point3);
            max = Vector3.Max(max, point3);

            return new BoundingBox(min, max);
        }
    }
}
