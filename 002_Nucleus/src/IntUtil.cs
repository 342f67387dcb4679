/*
 * Integer helpers for averaging, clamping, nearest-value lookup and conversion from float, string
 * and bool.
 */
using System;
using System.Collections.Generic;

using System.Globalization;

namespace Nucleus
{
    public static class IntUtil
    {
        /// <summary>
        /// Sum divided by count with integer division truncating toward zero, e.g. {1, 2} gives 1;
        /// an empty list throws DivideByZeroException.
        /// </summary>
        public static int Average(List<int> ints)
        {
            int ret = 0;
            for (int i = 0; i < ints.Count; i++)
            {
                ret += ints[i];
            }
            ret /= ints.Count;
            return ret;
        }
        /// <summary>
        /// If minValue exceeds maxValue the result is always maxValue.
        /// </summary>
        public static int Clamp(int value, int minValue, int maxValue)
        {
            if (value < minValue)
            {
                value = minValue;
            }
            if (value > maxValue)
            {
                value = maxValue;
            }
            return value;
        }
        /// <summary>
        /// Returns the first entry at the smallest distance, so {2, 8} with 5 gives 2; an exact
        /// match returns at once, and an empty array gives 0.
        /// </summary>
        public static int Closest(int[] ints, int value)
        {
            int ret = 0;
            int currentClosest = int.MaxValue;
            for (int i = 0; i < ints.Length; i++)
            {
                int x = ints[i];
                if (Math.Abs(value - x) < currentClosest)
                {
                    if (Math.Abs(value - x) == 0)
                    { return x; }
                    currentClosest = Math.Abs(value - x);
                    ret = x;
                }
            }
            return ret;
        }

        /// <summary>
        /// Truncates value + midValue toward zero, e.g. 2.6 with 0.5 gives 3.
        /// </summary>
        public static int ConvertFromFloat(float value, float midValue)
        {
            return (int)(value + midValue);
        }

        public static int CreateFromString(string str)
        {
            return int.Parse(str, CultureInfo.InvariantCulture);
        }

        public static int ConvertFromBool(bool boolean)
        {
            if (!boolean)
            {
                return 0;
            }
            return 1;
        }
    }
}
