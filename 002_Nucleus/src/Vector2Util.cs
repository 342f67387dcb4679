using System;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Static helpers for XNA Vector2 values: interpolation, Bezier points, rotation about a point
    /// and triangle tests.
    /// </summary>
    public static class Vector2Util
    {
        public static Vector2 Lerp(Vector2 value1, Vector2 value2, float amount)
        {
            return Vector2.Lerp(value1, value2, amount);
        }

        /// <summary>
        /// Point at time t (0 to 1) on the cubic Bezier curve that starts at start, leaves it
        /// towards startControl, arrives at end from endControl and ends at end.
        /// </summary>
        public static Vector2 BezierPoint(float t, Vector2 start, Vector2 startControl, Vector2 endControl, Vector2 end)
        {
            float u = 1f - t;
            return (u * u * u) * start
                + (3f * u * u * t) * startControl
                + (3f * u * t * t) * endControl
                + (t * t * t) * end;
        }

        /// <summary>
        /// Rotates point about origin by angle radians.
        /// </summary>
        public static Vector2 RotatePoint(Vector2 point, Vector2 origin, float angle)
        {
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            Vector2 d = point - origin;
            return new Vector2(origin.X + d.X * cos - d.Y * sin, origin.Y + d.X * sin + d.Y * cos);
        }

        /// <summary>
        /// True when point lies inside the triangle a, b, c or on its edges, whatever the winding.
        /// </summary>
        public static bool PointInTriangle(Vector2 point, Vector2 a, Vector2 b, Vector2 c)
        {
            float d1 = Cross(point, a, b);
            float d2 = Cross(point, b, c);
            float d3 = Cross(point, c, a);

            bool hasNegative = (d1 < 0) || (d2 < 0) || (d3 < 0);
            bool hasPositive = (d1 > 0) || (d2 > 0) || (d3 > 0);

            return !(hasNegative && hasPositive);
        }

        /// <summary>
        /// The weights of b (X) and c (Y) that give point from the triangle a, b, c, in the form
        /// Vector2.Barycentric and Vector3.Barycentric take them.
        /// </summary>
        public static Vector2 GetBarycentricCoordinates(Vector2 point, Vector2 a, Vector2 b, Vector2 c)
        {
            Vector2 v0 = b - a;
            Vector2 v1 = c - a;
            Vector2 v2 = point - a;

            float d00 = Vector2.Dot(v0, v0);
            float d01 = Vector2.Dot(v0, v1);
            float d11 = Vector2.Dot(v1, v1);
            float d20 = Vector2.Dot(v2, v0);
            float d21 = Vector2.Dot(v2, v1);
            float denominator = d00 * d11 - d01 * d01;

            return new Vector2((d11 * d20 - d01 * d21) / denominator, (d00 * d21 - d01 * d20) / denominator);
        }

        private static float Cross(Vector2 p, Vector2 a, Vector2 b)
        {
            return (p.X - b.X) * (a.Y - b.Y) - (a.X - b.X) * (p.Y - b.Y);
        }
    }
}
