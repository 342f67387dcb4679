/*
 * 2D box overlap tests built on an even-odd ray-crossing test: a point counts as inside when a
 * horizontal ray from it crosses the box outline an odd number of times. Intersects reports a hit
 * as soon as any corner of box2 falls inside box1, and the Intersection2D it returns is always a
 * fresh default value. IsAxisCollision compares the projections of both boxes onto an axis, using
 * GenerateScalar for each corner.
 */
using System;
using Nucleus.Physics2D;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public static class IntersectionUtil2D
    {
        public static bool Intersects(Box2D box1, Box2D box2, out Intersection2D information)
        {
            Intersection2D info;
            if (PointInsideBox(box1, box2.UpperLeft, out info) || PointInsideBox(box1, box2.UpperRight, out info)
                || PointInsideBox(box1, box2.LowerRight, out info) || PointInsideBox(box1, box2.LowerLeft, out info))
            {
                information = info;
                return true;
            }
            else
            {
                information = new Intersection2D();
                return false;
            }
        }

        public static bool PointInsideBox(Box2D box, Vector2 point, out Intersection2D info)
        {
            Vector2 v1 = box.UpperLeft;
            Vector2 v2 = box.UpperRight;
            Vector2 v3 = box.LowerRight;
            Vector2 v4 = box.LowerLeft;
            int countRays = 0;
            check(v1, v4, point, ref countRays);
            check(v2, v1, point, ref countRays);
            check(v3, v2, point, ref countRays);
            check(v4, v3, point, ref countRays);
            // For a box spanning x from 0 to 2 and a point at x = 1 with Y strictly between its
            // edges, only the edge at x = 2 lies to the right and counts, giving 1 crossing and
            // inside; at x = 3 no edge counts, giving outside.
            info = new Intersection2D();
            if (countRays % 2 == 1)
                return true;
            return false;
        }

        static bool check(Vector2 polyI, Vector2 polyJ, Vector2 point, ref int count)
        {
            // An edge counts when its endpoints lie on opposite sides of the point's Y and its X
            // at that Y is right of the point; a horizontal edge fails the first test, so the
            // division never runs with a zero denominator.
            if (((polyI.Y > point.Y) != (polyJ.Y > point.Y)) &&
            (point.X < (polyJ.X - polyI.X) * (point.Y - polyI.Y) / (polyJ.Y - polyI.Y) + polyI.X))
            {
                count++;
                return true;
            }
            return false;
        }

        static bool IsAxisCollision(Box2D box1, Box2D box2, Vector2 aAxis)
        {
            int minA = Int32.MaxValue;
            int maxA = Int32.MinValue;
            int scalar = GenerateScalar(box2.UpperLeft, aAxis);
            if (scalar < minA)
                minA = scalar;
            if (scalar > maxA)
                maxA = scalar;
            scalar = GenerateScalar(box2.UpperRight, aAxis);
            if (scalar < minA)
                minA = scalar;
            if (scalar > maxA)
                maxA = scalar;
            scalar = GenerateScalar(box2.LowerLeft, aAxis);
            if (scalar < minA)
                minA = scalar;
            if (scalar > maxA)
                maxA = scalar;
            scalar = GenerateScalar(box2.LowerRight, aAxis);
            if (scalar < minA)
                minA = scalar;
            if (scalar > maxA)
                maxA = scalar;
            int minB = Int32.MaxValue;
            int maxB = Int32.MinValue;
            scalar = GenerateScalar(box1.UpperLeft, aAxis);
            if (scalar < minB)
                minB = scalar;
            if (scalar > maxB)
                maxB = scalar;
            scalar = GenerateScalar(box1.UpperRight, aAxis);
            if (scalar < minB)
                minB = scalar;
            if (scalar > maxB)
                maxB = scalar;
            scalar = GenerateScalar(box1.LowerLeft, aAxis);
            if (scalar < minB)
                minB = scalar;
            if (scalar > maxB)
                maxB = scalar;
            scalar = GenerateScalar(box1.LowerRight, aAxis);
            if (scalar < minB)
                minB = scalar;
            if (scalar > maxB)
                maxB = scalar;
            // Reports overlap when the maximum of one projected range falls inside the other
            // range.
            if (minB <= maxA && maxB >= maxA)
                return true;
            if (minA <= maxB && maxA >= maxB)
                return true;
            return false;
        }

        static int GenerateScalar(Vector2 theRectangleCorner, Vector2 theAxis)
        {
            // The result equals the dot product of corner and axis truncated to int: corner (3, 4)
            // with axis (2, 0) gives k = 6, t = 4, c = 1.5, t2 = (3, 0) and l = 6.
            float k = theRectangleCorner.X * theAxis.X + theRectangleCorner.Y * theAxis.Y;
            float t = theAxis.X * theAxis.X + theAxis.Y * theAxis.Y;
            float c = k / t;
            Vector2 t2 = new Vector2(c * theAxis.X, c * theAxis.Y);
            float l = theAxis.X * t2.X + theAxis.Y * t2.Y;
            return (int)l;
        }
    }
}
