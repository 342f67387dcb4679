using System;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Geometry helpers for the octree builder and for turning characters.
    /// </summary>
    public static class MathExtensions
    {
        /// <summary>
        /// Smallest squared distance between two corners of a triangle that still counts as two
        /// separate corners.
        /// </summary>
        public const float Epsilon = 0.000001f;

        /// <summary>
        /// True when every axis of a and b differs by no more than delta, e.g. (1,1,1) and
        /// (1.0001,1,1) with delta 0.00015.
        /// </summary>
        public static bool NearlyEqual(Vector3 a, Vector3 b, float delta)
        {
            return Math.Abs(a.X - b.X) <= delta
                && Math.Abs(a.Y - b.Y) <= delta
                && Math.Abs(a.Z - b.Z) <= delta;
        }

        /// <summary>
        /// The plane through point with the given unit normal; points on the normal's side give a
        /// positive DotCoordinate.
        /// </summary>
        public static Plane PlaneFromPointNormal(Vector3 point, Vector3 normal)
        {
            return new Plane(normal, -Vector3.Dot(normal, point));
        }

        /// <summary>
        /// Unit normal of the triangle a, b, c, with the same winding as new Plane(a, b, c):
        /// the cross product of (b - a) and (c - a).
        /// </summary>
        public static Vector3 NormalFromPoints(Vector3 a, Vector3 b, Vector3 c)
        {
            return Vector3.Normalize(Vector3.Cross(b - a, c - a));
        }

        /// <summary>
        /// Rotation in radians (X pitch, Y yaw, Z roll, as MatrixUtil.CreateRotationMatrix reads
        /// it) that turns a character's forward axis, local +Z, toward direction on the ground
        /// plane. The height of direction is ignored, so pitch and roll stay 0; for example
        /// (1, 0, 0) gives a yaw of Pi/2.
        /// </summary>
        public static Vector3 GetRotationFromDirection(Vector3 direction)
        {
            return new Vector3(0, (float)Math.Atan2(direction.X, direction.Z), 0);
        }
    }
}
