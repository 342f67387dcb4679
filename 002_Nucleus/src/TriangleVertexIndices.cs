/*
 * Holds the three vertex indices, A, B and C, of one triangle.
 */
namespace Nucleus
{
    public struct TriangleVertexIndices
    {
        public int A, B, C;
    }
}
