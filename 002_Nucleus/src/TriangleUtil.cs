using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Helpers for single triangles.
    /// </summary>
    public static class TriangleUtil
    {
        /// <summary>
        /// Unit normal of the triangle, facing the side from which the vertices run clockwise
        /// (XNA's front face): (0,0,0), (1,0,0), (0,0,1) faces up.
        /// </summary>
        public static Vector3 Normal(Vector3 vertex0, Vector3 vertex1, Vector3 vertex2)
        {
            return Vector3.Normalize(Vector3.Cross(vertex2 - vertex0, vertex1 - vertex0));
        }

        /// <summary>
        /// Splits the triangle at its edge midpoints into four, again and again, until no piece
        /// is farther than radius from its centre to a vertex; a triangle already that small
        /// comes back alone. The pieces keep the winding of the original.
        /// </summary>
        public static List<Triangle3D> TriangleMultiply(float radius, Triangle3D triangle)
        {
            var result = new List<Triangle3D>();
            var pending = new Stack<Triangle3D>();
            pending.Push(triangle);

            while (pending.Count > 0)
            {
                var t = pending.Pop();
                var center = (t.Vertex0 + t.Vertex1 + t.Vertex2) / 3f;
                var size = Math.Max(Vector3.Distance(center, t.Vertex0),
                    Math.Max(Vector3.Distance(center, t.Vertex1), Vector3.Distance(center, t.Vertex2)));

                if (size <= radius)
                {
                    result.Add(t);
                    continue;
                }

                var m01 = (t.Vertex0 + t.Vertex1) / 2f;
                var m12 = (t.Vertex1 + t.Vertex2) / 2f;
                var m20 = (t.Vertex2 + t.Vertex0) / 2f;

                pending.Push(new Triangle3D { Vertex0 = t.Vertex0, Vertex1 = m01, Vertex2 = m20 });
                pending.Push(new Triangle3D { Vertex0 = m01, Vertex1 = t.Vertex1, Vertex2 = m12 });
                pending.Push(new Triangle3D { Vertex0 = m20, Vertex1 = m12, Vertex2 = t.Vertex2 });
                pending.Push(new Triangle3D { Vertex0 = m01, Vertex1 = m12, Vertex2 = m20 });
            }

            return result;
        }
    }
}
