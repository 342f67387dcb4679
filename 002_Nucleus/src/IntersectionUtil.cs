using System;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// 3D intersection tests.
    /// </summary>
    public static class IntersectionUtil
    {
        /// <summary>
        /// Moller-Trumbore ray / triangle test, hitting both faces. distance is the hit's distance
        /// along the ray in units of the ray's direction (its real distance when the direction is
        /// normalized). Hits at the ray's origin or behind it do not count.
        /// </summary>
        public static bool RayTriangleIntersect(Ray ray, Vector3 vertex0, Vector3 vertex1, Vector3 vertex2, out float distance)
        {
            const float epsilon = 1e-6f;
            distance = 0;

            var edge1 = vertex1 - vertex0;
            var edge2 = vertex2 - vertex0;

            var p = Vector3.Cross(ray.Direction, edge2);
            var determinant = Vector3.Dot(edge1, p);

            // The ray runs parallel to the triangle's plane.
            if (Math.Abs(determinant) < epsilon)
                return false;

            var inverse = 1f / determinant;

            var s = ray.Position - vertex0;
            var u = Vector3.Dot(s, p) * inverse;
            if (u < 0 || u > 1)
                return false;

            var q = Vector3.Cross(s, edge1);
            var v = Vector3.Dot(ray.Direction, q) * inverse;
            if (v < 0 || u + v > 1)
                return false;

            var t = Vector3.Dot(edge2, q) * inverse;
            if (t <= epsilon)
                return false;

            distance = t;
            return true;
        }
    }
}
