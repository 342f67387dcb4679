/*
 * Uses one shared System.Random for ints, for floats on a grid set by a precision factor, for
 * random points in a box or rectangle, and for percentage rolls.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public static class RandomUtil
    {
        public static System.Random Random = new System.Random();

        public static Vector3 RandomVector3(Vector3 min, Vector3 max, float precision)
        {
            float x = Next(min.X, max.X, precision);
            float y = Next(min.Y, max.Y, precision);
            float z = Next(min.Z, max.Z, precision);

            return new Vector3(x, y, z);
        }

        /// <summary>
        /// The right and bottom edges are never returned, because the upper bound of Random.Next is
        /// exclusive.
        /// </summary>
        public static Vector2 RandomPointInRectangle(Rectangle rect)
        {
            var x = RandomUtil.Next(rect.X, rect.X + rect.Width);
            var y = RandomUtil.Next(rect.Y, rect.Y + rect.Height);

            return new Vector2(x, y);
        }

        /// <summary>
        /// A fixed precision of 100 puts every coordinate on a 0.01 grid.
        /// </summary>
        public static Vector3 RandomPointInArea(Vector3 min, Vector3 max)
        {
            float x = Next(min.X, max.X, 100);
            float y = Next(min.Y, max.Y, 100);
            float z = Next(min.Z, max.Z, 100);

            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Both bounds are scaled by precision and truncated to int, an int is drawn in [min, max),
        /// and the result is divided back. For example, Next(1.5f, 2f, 100) draws from 150..199, so
        /// 1.73 can come out but 2.0 cannot. If the scaled min is greater than the scaled max,
        /// Random.Next throws.
        /// </summary>
        public static float Next(float MinValue, float MaxValue, float precision)
        {
            int min = (int)(MinValue * precision);
            int max = (int)(MaxValue * precision);

            int newmin = Random.Next(min, max);

            return (float)(newmin / precision);
        }

        public static int Next()
        {
            return Random.Next();
        }

        public static int Next(int maxValue)
        {
            return Random.Next(maxValue);
        }

        public static int Next(int minValue, int maxValue)
        {
            return Random.Next(minValue, maxValue);
        }

        /// <summary>
        /// n runs from 0 to 99. A percentage of 0 never succeeds, 100 or more always succeeds, and
        /// 30 succeeds for n from 0 to 29, which is 30% of the time.
        /// </summary>
        public static bool Probability(int percentage)
        {
            var n = Random.Next(0, 100);

            return (percentage > n);
        }
    }
}
