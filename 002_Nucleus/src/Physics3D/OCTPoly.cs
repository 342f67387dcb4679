/*
 * A triangle of three vertices with index access for loops over its corners.
 */
using System;
using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D
{
    public struct OCTPoly
    {
        public Vector3 Vertex0;
        public Vector3 Vertex1;
        public Vector3 Vertex2;

        public OCTPoly(Vector3 a, Vector3 b, Vector3 c)
        {
            Vertex0 = a;
            Vertex1 = b;
            Vertex2 = c;
        }

        /// <summary>
        /// Copies each vertex field from the given triangle.
        /// </summary>
        public OCTPoly(OCTPoly poly)
        {
            Vertex0 = poly.Vertex0;
            Vertex1 = poly.Vertex1;
            Vertex2 = poly.Vertex2;
        }

        /// <summary>
        /// Indices 0, 1 and 2 map to Vertex0 to Vertex2; any other index, negative included, throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Vector3 GetVertex(int index)
        {
            if (index == 0)
                return Vertex0;
            if (index == 1)
                return Vertex1;
            if (index == 2)
                return Vertex2;
            throw new IndexOutOfRangeException();
        }
    }
}
