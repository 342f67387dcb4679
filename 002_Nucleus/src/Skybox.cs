/*
 * Builds a cube with corners at plus and minus one on each axis, as a position-only vertex buffer
 * of 8 corners and a 16-bit index buffer of 12 triangles. Both buffers are created on
 * Core.Instance.GraphicsDevice, so an initialized Core with a graphics device must exist before
 * construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public class Skybox
    {
        public VertexBuffer Mesh;
        public IndexBuffer Indices;

        public Skybox()
        {
            // Corners 0 to 3 lie on y = -1 and 4 to 7 on y = 1, with the same x, z order in both
            // rings, so corner k sits directly below corner k + 4.
            Vector3[] meshData = new Vector3[8];
            meshData[0] = new Vector3(-1, -1, -1);
            meshData[1] = new Vector3(-1, -1,  1);
            meshData[2] = new Vector3( 1, -1,  1);
            meshData[3] = new Vector3( 1, -1, -1);
            meshData[4] = new Vector3(-1,  1, -1);
            meshData[5] = new Vector3(-1,  1,  1);
            meshData[6] = new Vector3( 1,  1,  1);
            meshData[7] = new Vector3( 1,  1, -1);

            // Only a Position element, matching the bare Vector3 data set below.
            VertexDeclaration vertexDeclaration = new VertexDeclaration(
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0));

            Mesh = new VertexBuffer(Core.Instance.GraphicsDevice, vertexDeclaration, 8, BufferUsage.WriteOnly);
            Mesh.SetData<Vector3>(meshData);

            // Six faces of two triangles of three indices give 36, and 16-bit indices are enough
            // for 8 vertices. Each pair of triangles covers one face, e.g. 0,2,3 and 0,1,2 span
            // the y = -1 corners.
            ushort[] indices = new ushort[36];
            indices[0] = 0;
            indices[1] = 2;
            indices[2] = 3;

            indices[3] = 0;
            indices[4] = 1;
            indices[5] = 2;

            indices[6] = 4;
            indices[7] = 6;
            indices[8] = 5;

            indices[9] = 4;
            indices[10] = 7;
            indices[11] = 6;

            indices[12] = 5;
            indices[13] = 2;
            indices[14] = 1;

            indices[15] = 5;
            indices[16] = 6;
            indices[17] = 2;

            indices[18] = 0;
            indices[19] = 7;
            indices[20] = 4;

            indices[21] = 0;
            indices[22] = 3;
            indices[23] = 7;

            indices[24] = 0;
            indices[25] = 4;
            indices[26] = 1;

            indices[27] = 1;
            indices[28] = 4;
            indices[29] = 5;

            indices[30] = 2;
            indices[31] = 6;
            indices[32] = 3;

            indices[33] = 3;
            indices[34] = 6;
            indices[35] = 7;

            Indices = new IndexBuffer(Core.Instance.GraphicsDevice, IndexElementSize.SixteenBits, 36, BufferUsage.WriteOnly);
            Indices.SetData<ushort>(indices);
        }
    }
}
