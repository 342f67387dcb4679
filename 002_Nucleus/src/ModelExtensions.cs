/*
 * Gathers collision geometry from a model by reading its vertex and index buffers directly, not by
 * drawing it. Each part adds its positions to one growing list and its indices, shifted by that
 * list's size before the part was added, to another.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public static class ModelExtensions
    {
        /// <summary>
        /// Flattens every mesh part of the model into one vertex array and one index array, for
        /// collision. Positions are moved into model space by their mesh's absolute bone transform;
        /// indices are shifted so they point into the combined vertex array.
        /// </summary>
        public static void GetVerticesAndIndices(this Model model, out Vector3[] vertices, out int[] indices)
        {
            // Absolute transforms include each bone's parents, so nested meshes land in model
            // space.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            List<Vector3> verticesL = new List<Vector3>();
            List<int> indicesL = new List<int>();

            for (int i = 0; i < model.Meshes.Count; i++)
            {
                ModelMesh mesh = model.Meshes[i];
                Matrix transform = transforms[mesh.ParentBone.Index];

                for (int j = 0; j < mesh.MeshParts.Count; j++)
                {
                    ModelMeshPart part = mesh.MeshParts[j];

                    // Example: if earlier parts gave 24 vertices, this part's index 0 becomes 24.
                    int vertOffset = verticesL.Count;
                    Vector3[] verts = new Vector3[part.NumVertices];
                    VertexDeclaration decl = part.VertexBuffer.VertexDeclaration;
                    int stride = decl.VertexStride;

                    foreach (var element in decl.GetVertexElements())
                    {
                        if (element.VertexElementUsage == VertexElementUsage.Position)
                        {
                            // Reads only the Position element: the start byte is the element's
                            // offset plus VertexOffset times stride, stepping stride bytes per
                            // vertex; e.g. offset 0, VertexOffset 100 and stride 32 start at byte
                            // 3200.
                            part.VertexBuffer.GetData<Vector3>(element.Offset + part.VertexOffset * stride, verts, 0, part.NumVertices, stride);
                            break;
                        }
                    }

                    // Transforms the array in place, with the same array as source and
                    // destination.
                    Vector3.Transform(verts, ref transform, verts);
                    verticesL.AddRange(verts);

                    // Part indices count from the part's VertexOffset, like the draw call's base
                    // vertex.
                    if (part.IndexBuffer.IndexElementSize == IndexElementSize.ThirtyTwoBits)
                    {
                        // Three indices per triangle; StartIndex counts indices, so it is
                        // multiplied by 4 bytes here.
                        int[] inds = new int[part.PrimitiveCount * 3];
                        part.IndexBuffer.GetData<int>(part.StartIndex * 4, inds, 0, inds.Length);
                        for (int k = 0; k < inds.Length; k++)
                            indicesL.Add(vertOffset + inds[k]);
                    }
                    else
                    {
                        ushort[] inds = new ushort[part.PrimitiveCount * 3];
                        // 16-bit indices take 2 bytes each, so StartIndex is multiplied by 2.
                        part.IndexBuffer.GetData<ushort>(part.StartIndex * 2, inds, 0, inds.Length);
                        for (int k = 0; k < inds.Length; k++)
                            indicesL.Add(vertOffset + inds[k]);
                    }
                }
            }

            vertices = verticesL.ToArray();
            indices = indicesL.ToArray();
        }
    }
}
