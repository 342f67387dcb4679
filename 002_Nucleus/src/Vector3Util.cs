/*
 * Static Vector3 helpers for averaging, cubic Bezier points, text formatting, clamping,
 * per-component blending, and direction and angle math. They also project points onto lines.
 * Clamp, Lerp and Abs work per component through FloatUtil, and NextMultiple goes through
 * MathUtil. AngleTo relies on ArcTanAngle for its yaw. None of these hold state: Half builds a new
 * vector on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public static class Vector3Util
    {
        public static Vector3 Half { get { return new Vector3(0.5f); } }
        public static float Average(Vector3 vec)
        {
        return (vec.X + vec.Y + vec.Z) / 3;
        }   
        public static Vector3 Average(IEnumerable<Vector3> vec)
        {
            Vector3 end = Vector3.Zero;
            // Count() is taken first, and each element is then fetched by ElementAt. An empty
            // sequence divides 0 by 0, which gives NaN components.
            int count = vec.Count();
            for (int i = 0; i < count; i++)
            {
                end += vec.ElementAt(i);
            }
            end /= count;
            return end;
        }
        public static Vector3 BezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            // Cubic Bernstein weights. t=0 returns p0 and t=1 returns p3, while t=0.5 weights the
            // points 1/8, 3/8, 3/8, 1/8.
            float u = 1 - t;
            float tt = t * t;
            float uu = u * u;
            float uuu = uu * u;
            float ttt = tt * t;

            Vector3 p = uuu * p0;
            p += 3 * uu * t * p1;
            p += 3 * u * tt * p2;
            p += ttt * p3;

            return p;
        }
        public static float Sum(Vector3 vec)
        {
            return vec.X + vec.Y + vec.Z;
        }
        public static string Format(Vector3 vec)
        {
            // Nothing separates a number from the next label, so (1,2,3) gives "X:1Y:2Z:3".
            return "X:" + vec.X + "Y:" + vec.Y + "Z:" + vec.Z;
        }
        public static string Format(Vector3 vec,string x, string y, string z)
        {
            return x+vec.X+y+vec.Y+z+vec.Z;
        }
        public static string Format(Vector3 vec,string x, string y, string z,int Offset)
        {
            string x1 = vec.X.ToString(System.Globalization.CultureInfo.CurrentCulture);
            // Left-pads each number with spaces to Offset characters, so 1.5 with Offset 5 becomes
            // "  1.5". Longer numbers are kept whole.
            while (x1.Length<Offset)
            {
                x1 = " " + x1;
            }
            string y1 = vec.Y.ToString(System.Globalization.CultureInfo.CurrentCulture);
            while (y1.Length < Offset)
            {
                y1 = " " + y1;
            }
            string z1 = vec.Z.ToString(System.Globalization.CultureInfo.CurrentCulture);
            while (z1.Length < Offset)
            {
                z1 = " " + z1;
            }
            return x + x1 + y + y1 + z + z1;
        }
        public static Vector3 FromVector4(Vector4 vec)
        {
            return new Vector3(vec.X, vec.Y, vec.Z);
        }
        public static Vector3 Min(Vector3 value, Vector3 minimum)
        {
            // Despite the name, each component is raised to at least minimum, which makes this a
            // per-component maximum. Value (1,5,0) with minimum (2,2,2) gives (2,5,2).
            Vector3 result = new Vector3();
            if (value.X < minimum.X) result.X = minimum.X; else result.X = value.X;
            if (value.Y < minimum.Y) result.Y = minimum.Y; else result.Y = value.Y;
            if (value.Z < minimum.Z) result.Z = minimum.Z; else result.Z = value.Z;
            return result;
        }
        public static bool Equal(Vector3 v1, Vector3 v2, float epsilon)
        {
            // Compares the sum of absolute differences, not the distance. Differences of 0.1 on
            // each axis sum to 0.3, which must be strictly below epsilon.
            float sum = Math.Abs(v1.X - v2.X);
            sum += Math.Abs(v1.Y - v2.Y);
            sum += Math.Abs(v1.Z - v2.Z);
            return sum < epsilon;
        }
        public static ushort HowManyZeroes(Vector3 v)
        {
            ushort x = 0;
            // Exact comparisons. -0 counts as zero, and tiny non-zero values do not.
            if (v.X == 0)
                x++;
            if (v.Y == 0)
                x++;
            if (v.Z == 0)
                x++;
            return x;
        }
        public static Vector3 Clamp(Vector3 vector, float minX, float maxX,
            float minY, float maxY,
            float minZ, float maxZ)
        {
            return new Vector3(FloatUtil.Clamp(vector.X, minX, maxX),
                                FloatUtil.Clamp(vector.Y, minY, maxY),
                                FloatUtil.Clamp(vector.Z, minZ, maxZ));
        }
        public static Vector3 Clamp(Vector3 vector, Vector3 min, Vector3 max)
        {
            return new Vector3(FloatUtil.Clamp(vector.X, min.X, max.X),
                FloatUtil.Clamp(vector.Y, min.Y, max.Y),
                FloatUtil.Clamp(vector.Z, min.Z, max.Z));
        }
        public static Vector3 Cross(Vector3 vector1, Vector3 vector2)
        {
            // Expanded cross product, with the middle term negated to give Z1*X2 - X1*Z2.
            return new Vector3(vector1.Y * vector2.Z - vector2.Y * vector1.Z,
                -(vector1.X * vector2.Z - vector2.X * vector1.Z),
                vector1.X * vector2.Y - vector2.X * vector1.Y);
        }
        public static Vector3 GetCircleVector(int i, int tessellation)
        {
            // Point i of tessellation evenly spaced points on the unit circle in the XZ plane.
            // With tessellation 4, i=1 lies at angle Pi/2, roughly (0,0,1).
            float angle = i * MathHelper.TwoPi / tessellation;

            float dx = (float)Math.Cos(angle);
            float dz = (float)Math.Sin(angle);

            return new Vector3(dx, 0, dz);
        }
        public static Vector3 Average(Vector3 vec1,Vector3 vec2)
        {
            return (vec1 + vec2) / 2;
        }
        public static Vector3 Average(Vector3 vec1, Vector3 vec2,Vector3 vec3)
        {
            return (vec1+vec2+vec3) / 3;
        }
        public static Vector3 NextMultiple(int x, int y, int z, int multipleX,
                                         int multipleY, int multipleZ)
        {
            return new Vector3(MathUtil.NextMultiple(x, multipleX),
                MathUtil.NextMultiple(y, multipleY), MathUtil.NextMultiple(z, multipleZ));
        }
        public static Vector3 NextMultiple(Vector3 value, int multipleX,
                                         int multipleY, int multipleZ)
        {
            // Components are truncated toward zero before the multiple is found.
            return NextMultiple((int)value.X, (int)value.Y, 
                (int)value.Z, 
                multipleX, multipleY, multipleZ);
        }
        public static Vector3 Direction(Vector3 origin, Vector3 destination)
        {
            Vector3 result = destination - origin;
            // A zero difference is returned as zero rather than normalised.
            if (result != Vector3.Zero)
                result.Normalize();
            return result;
        }
        public static Vector3 Abs(Vector3 vec)
        {
            return new Vector3(FloatUtil.Absolute(vec.X),
                FloatUtil.Absolute(vec.Y),
                FloatUtil.Absolute(vec.Z));
        }
        public static Vector3 ZeroNotUnit(Vector3 unitVector3, Vector3 vec)
        {
            Vector3 final = vec;
            // A component is cleared only where the mask is exactly 0. Any non-zero mask value,
            // not just 1, keeps vec's component.
            if (unitVector3.X == 0)
                final.X = 0;
            if (unitVector3.Y == 0)
                final.Y = 0;
            if (unitVector3.Z == 0)
                final.Z = 0;
            return final;
        }
        public static Vector3 ToRadians(Vector3 vec)
        {
            return new Vector3(MathHelper.ToRadians(vec.X), MathHelper.ToRadians(vec.Y), MathHelper.ToRadians(vec.Z));
        }
        /// <summary>
        ///  Linearly interpolates between two vectors.
        /// </summary>
        /// <param name="first">Source vector.</param>
        /// <param name="second">Destination vector.</param>
        /// <param name="amount">Amount to interpolate.</param>
        /// <returns>Linearly interpolated vector.</returns>
        public static Vector3 Lerp(Vector3 first,Vector3 second,float amount)
        {
            return new Vector3(
            FloatUtil.Lerp(first.X, second.X, amount),
            FloatUtil.Lerp(first.Y, second.Y, amount),
            FloatUtil.Lerp(first.Z, second.Z, amount));
        }
        public static Vector3 ToDegrees(Vector3 vec)
        {
            return new Vector3(MathHelper.ToDegrees(vec.X), MathHelper.ToDegrees(vec.Y), MathHelper.ToDegrees(vec.Z));
        }
        public static List<Vector3> PointsAroundCircle(float Radius, float Y)
        {
            List<Vector3> end = new List<Vector3>();
            float rad = Radius;
            // The angular step is 15/Radius radians, so larger circles get more points. Radius 15
            // steps by 1 radian and yields 7 points, at angles 0 to 6.
            double bit = 15 / rad;
            Vector3 offset = new Vector3(rad, 0, rad);
            for (double i = 0; i < 2 * Math.PI; i += bit)
            {
                // Coordinates are rounded while shifted by +rad, and the offset is then removed so
                // the ring centres on the origin at height Y. Math.Round sends halves to the even
                // value.
                int x = (int)Math.Round(rad + rad * Math.Cos(i));
                int z = (int)Math.Round(rad + rad * Math.Sin(i));
                Vector3 vec = new Vector3(x, Y, z);
                vec -= offset;
                end.Add(vec);
            }
            return end;
        }
        /// <summary>
        /// Returns the angles pointing from one position to another
        /// </summary>
        /// <param name="from">Position of the object // Player</param>
        /// <param name="location">Object that is being pointed to</param>
        public static Vector3 AngleTo(Vector3 from, Vector3 location)
        {
            Vector3 angle = new Vector3();
            Vector3 v3 = Vector3.Normalize(location - from);
            // Pitch comes from the Y part of the unit direction, so a target straight up gives
            // Pi/2.
            angle.X = (float)Math.Asin(v3.Y);

            // Yaw is 0 toward -Z. For a target along -X, ArcTanAngle(0,1) returns Pi/2.
            angle.Y = ArcTanAngle(-v3.Z, -v3.X);

            return angle;
        }
        /// <summary>
        /// A quadrant-aware arctangent of y/x. When x is 0, a positive y gives +Pi/2 and any other
        /// y, including 0, gives -Pi/2.
        /// </summary>
        public static float ArcTanAngle(float x, float y)
        {
            if (x == 0)
            {
                if (y > 0)
                    return (MathHelper.PiOver2);
                return -MathHelper.PiOver2;
            }
            if (x > 0)
                return (float)Math.Atan(y / x);
            if (x < 0)
            {
                if (y > 0)
                    return (float)Math.Atan(y / x) + MathHelper.Pi;
                // This branch also covers y==0, so x<0 with y 0 gives -Pi.
                return (float)Math.Atan(y / x) - MathHelper.Pi;
            }
            // Reached only when x is NaN, since every other x fails the earlier tests.
            return 0;
        }
        public static Vector3 RotateAroundPoint(Vector3 point, Vector3 originPoint, Vector3 rotationAxis, float radiansToRotate)
        {
            // Moves the point so the pivot is at the origin, rotates it about rotationAxis, then
            // moves it back.
            Vector3 localPosition = point - originPoint;

            Vector3 rotatedPosition = Vector3.Transform(localPosition,
                Matrix.CreateFromAxisAngle(rotationAxis, radiansToRotate));

            rotatedPosition += originPoint;

            return rotatedPosition;
        }
        public static Vector3 NearestPoint(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
        {
            //Get heading
            Vector3 heading = (lineEnd - lineStart);
            // Because heading is normalised, the dot in the denominator is 1, and the projection
            // is the distance along the line from lineStart.
            heading = Vector3.Normalize(heading);

            //Do projection from the point
            float projection = Vector3.Dot((point - lineStart), heading) / Vector3.Dot(heading, heading);
            // The line is infinite. With line (0,0,0)-(10,0,0) and point (15,3,0), the result is
            // (15,0,0).
            return lineStart + (projection * heading);
        }
        public static Vector3 NearestPointStrict(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
        {
            //Get heading
            Vector3 heading = (lineEnd - lineStart);
            // The segment length is kept before normalising, because it is the upper bound of the
            // clamp.
            float magnitudeMax = heading.Length();
            heading = Vector3.Normalize(heading);

            //Do projection from the point but clamp it
            float projection = Vector3.Dot((point - lineStart), heading) / Vector3.Dot(heading, heading);
            // The clamp keeps the result on the segment. The same point (15,3,0) gives (10,0,0).
            return lineStart + (MathHelper.Clamp(projection, 0.0f, magnitudeMax) * heading);
        }
        public static bool Approx(Vector3 val, Vector3 about, float range)
        {
            // Compares squared length against range squared, which needs no square root. Strictly
            // inside only.
            return ((val - about).LengthSquared() < range*range);
        }
    }
}
