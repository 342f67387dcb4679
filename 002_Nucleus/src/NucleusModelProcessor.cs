using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Physics3D;
using Nucleus.Skinning;

namespace Nucleus
{
    /// <summary>
    /// Reads NucleusModel (.nm) files. All values are little endian as BinaryWriter writes them:
    /// char = 1 byte (ASCII), bool = 1 byte (0/1), int32, int64, float = IEEE single, string =
    /// 7-bit encoded byte length then UTF-8 bytes, Vector3 = 3 floats (X, Y, Z), Quaternion = 4
    /// floats (X, Y, Z, W), Matrix = 16 floats (M11, M12 ... M44), BoundingSphere = Vector3 Center,
    /// float Radius, BoundingBox = Vector3 Min, Vector3 Max.
    /// <para>Header, from byte 0 (the file must start at stream position 0, since StartByte
    /// values are absolute):</para>
    /// <list type="number">
    /// <item>chars 'N','U','K','E', then chars 'M','O','D','E','L' (9 bytes)</item>
    /// <item>float version, at most Version (0.1)</item>
    /// <item>int32 mesh count; int32 TotalVertices (the shared vertex buffer's size, at least
    /// VertexOffset + NumVertices of every mesh); int32 TotalIndices (the shared index buffer is
    /// made TotalIndices * 3 entries long, so this counts triangles: the sum of PrimitiveCount);
    /// int32 IndexSize (0 = 16 bits, 1 = 32 bits)</item>
    /// <item>int32 bone count, then per bone: Matrix inverse bind pose, int32 parent index,
    /// string name (a count of 0 leaves the model unskinned)</item>
    /// <item>int32 clip count, then per clip: string name, int32 duration, int32 bone track
    /// count, per track: int32 bone index, int32 frame count, per frame: int32 frame, Vector3
    /// scale, Quaternion rotation, Vector3 translation</item>
    /// <item>int32 bind pose count, then that many Matrix</item>
    /// <item>int32 octree node count (0 = no octree), then per node: string node ID, int32 Index,
    /// int32 Depth, int64 StartByte of the node record</item>
    /// <item>per mesh (mesh count times): BoundingSphere, Matrix World, int64 StartByte of the
    /// mesh record, int32 count of the octree nodes that belong to the mesh, then that many
    /// int32 positions (from 0) in the node table above</item>
    /// </list>
    /// <para>Mesh record, at its StartByte (ReadMesh): int32 BoneParentIndex, Matrix World,
    /// BoundingSphere, BoundingBox, int32 NumVertices, int32 PrimitiveCount, int32 StartIndex
    /// (in the shared index buffer), int32 VertexOffset (in the shared vertex buffer, also the
    /// base the mesh's indices count from), bool TextureEnabled, and if true string TexturePath
    /// (a content name as Load&lt;Texture2D&gt; takes it), int32 element count, per element:
    /// int32 VertexElementUsage, int32 VertexElementFormat and NumVertices values (Single: float,
    /// Vector2/3/4: 2/3/4 floats, Color: bytes R, G, B, A, Byte4: 4 bytes), then int32 index size
    /// (0 = 16 bits, 1 = 32 bits, the same as the header's), int32 index count and that many
    /// uint16 or int32 indices.</para>
    /// <para>Octree node record, at its StartByte (ReadOctreeNode): string ID, string ParentID
    /// (empty for the root, which has Depth 0), int32 Index, int32 Depth, BoundingBox Bounds,
    /// int32 vertex count and that many Vector3, int32 index count and that many int32 (three
    /// per triangle). Center and the planes (one per triangle) are worked out from these.</para>
    /// <para>Records may lie anywhere after the tables, and bytes after them are ignored (the
    /// 4-byte marker NucleusModelReaderWP7 appends). Unskinned models become
    /// VertexPositionNormalTexture in NucleusModelReaderWP7, so they need Position and Normal as
    /// Vector3 and TextureCoordinate as Vector2; skinned ones also take BlendIndices as Byte4 and
    /// BlendWeight as Vector4.</para>
    /// </summary>
    public static class NucleusModelProcessor
    {
        public const float Version = 0.1f;

        /// <summary>
        /// Reads the header and tables. Without options.OnDemand every mesh is read into MeshData;
        /// with it SphereData gets one entry per mesh and the meshes are left for OnDemandManager.
        /// Without options.OCTreeOnDemand every octree node is read and linked; with it the tree
        /// starts empty and each mesh's nodes are read with the mesh. name only names the model in
        /// errors.
        /// </summary>
        public static NucleusModelData Read(string name, Stream stream, NucleusModelLoadOptions options)
        {
            var reader = new BinaryReader(stream);

            reader.ReadNucleusHeader();
            reader.ReadNucleusModelHeader();

            float version = reader.ReadSingle();
            if (version > Version)
            {
                throw new Exception("Model " + name + " was saved with a newer version. Cannot load.");
            }

            var data = new NucleusModelData();
            data.UseOnDemand = options.OnDemand;

            int meshCount = reader.ReadInt32();
            data.TotalMeshes = meshCount;
            data.TotalVertices = reader.ReadInt32();
            data.TotalIndices = reader.ReadInt32();
            data.IndexSize = (IndexElementSize)reader.ReadInt32();

            ReadSkinning(reader, data);

            // Node table
            int nodeCount = reader.ReadInt32();
            data.TotalOCTreeNodes = nodeCount;
            OCTreeIndice[] nodeTable = new OCTreeIndice[nodeCount];
            for (int i = 0; i < nodeCount; i++)
            {
                var indice = new OCTreeIndice();
                indice.ID = reader.ReadString();
                indice.Index = reader.ReadInt32();
                indice.Depth = reader.ReadInt32();
                indice.StartByte = reader.ReadInt64();

                nodeTable[i] = indice;
                data.OCTreeData.OCTreeIndices.Add(indice.ID, indice);
            }

            OCTree octree = null;
            if (nodeCount > 0)
            {
                octree = new OCTree(options.OCTreeOnDemand);
                octree.TotalNodes = nodeCount;
                data.OCTreeData.OCTree = octree;
            }

            // Mesh table
            var sphereData = new List<NucleusModelBoundingSphereData>(meshCount);
            for (int i = 0; i < meshCount; i++)
            {
                var sphere = new NucleusModelBoundingSphereData();
                sphere.MeshIndex = i;
                sphere.BoundingSphere = ReadBoundingSphere(reader);
                sphere.Matrix = reader.ReadMatrix();
                sphere.StartByte = reader.ReadInt64();

                sphere.OCTreeData = new OCTreeData();
                sphere.OCTreeData.OCTree = octree;
                int nodeRefs = reader.ReadInt32();
                for (int r = 0; r < nodeRefs; r++)
                {
                    var indice = nodeTable[reader.ReadInt32()];
                    sphere.OCTreeData.OCTreeIndices.Add(indice.ID, indice);
                }

                sphereData.Add(sphere);
            }

            if (options.OnDemand)
            {
                data.SphereData = sphereData;
            }
            else
            {
                for (int i = 0; i < meshCount; i++)
                {
                    stream.Position = sphereData[i].StartByte;
                    var mesh = ReadMesh(data, stream, reader);
                    mesh.OCTreeData = sphereData[i].OCTreeData;
                }
            }

            if (octree != null && !options.OCTreeOnDemand)
            {
                // Linked once at the end; OCTree.Add would relink the whole tree for every node.
                for (int i = 0; i < nodeCount; i++)
                {
                    stream.Position = nodeTable[i].StartByte;
                    var node = ReadOctreeNode(stream, reader, null, data);
                    octree.OnDemandNodes.Add(node.ID, node);
                    OCTree.GeneralCurrentNodes++;
                }
                octree.UpdateOctree();
            }

            return data;
        }

        /// <summary>
        /// Reads one mesh record from the reader's position (see the class summary). When data is
        /// given the mesh is also added to data.MeshData.
        /// </summary>
        public static NucleusModelMeshData ReadMesh(NucleusModelData data, Stream stream, BinaryReader reader)
        {
            var mesh = new NucleusModelMeshData();

            mesh.BoneParentIndex = reader.ReadInt32();
            mesh.World = reader.ReadMatrix();
            mesh.BoundingSphere = ReadBoundingSphere(reader);
            mesh.BoundingBox = new BoundingBox(reader.ReadVector3(), reader.ReadVector3());
            mesh.NumVertices = reader.ReadInt32();
            mesh.PrimitiveCount = reader.ReadInt32();
            mesh.StartIndex = reader.ReadInt32();
            mesh.VertexOffset = reader.ReadInt32();

            mesh.Material = new NucleusModelMeshMaterialData();
            mesh.Material.TextureEnabled = reader.ReadBoolean();
            if (mesh.Material.TextureEnabled)
            {
                mesh.Material.TexturePath = reader.ReadString();
            }

            int elementCount = reader.ReadInt32();
            for (int e = 0; e < elementCount; e++)
            {
                var element = new NucleusModelMeshElementData();
                element.Usage = (VertexElementUsage)reader.ReadInt32();
                element.Format = (VertexElementFormat)reader.ReadInt32();
                element.Array = ReadElementArray(reader, element.Format, mesh.NumVertices);
                mesh.Elements.Add(element);
            }

            mesh.Indices.Size = (IndexElementSize)reader.ReadInt32();
            int indexCount = reader.ReadInt32();
            int[] indices = new int[indexCount];
            if (mesh.Indices.Size == IndexElementSize.SixteenBits)
            {
                for (int i = 0; i < indexCount; i++)
                    indices[i] = reader.ReadUInt16();
            }
            else
            {
                for (int i = 0; i < indexCount; i++)
                    indices[i] = reader.ReadInt32();
            }
            mesh.Indices.Indices = indices;

            if (data != null)
            {
                data.MeshData.Add(mesh);
            }

            return mesh;
        }

        /// <summary>
        /// Reads one octree node record from the reader's position (see the class summary). When
        /// octree is given the node is added to it unless a node with its ID is already there;
        /// when data is given it is added to data.OCTreeNodes.
        /// </summary>
        public static OCTreeNode ReadOctreeNode(Stream stream, BinaryReader reader, OCTree octree, NucleusModelData data)
        {
            var node = new OCTreeNode();

            node.ID = reader.ReadString();
            string parentID = reader.ReadString();
            node.ParentID = parentID.Length == 0 ? null : parentID;
            node.Index = reader.ReadInt32();
            node.Depth = reader.ReadInt32();
            node.Bounds = new BoundingBox(reader.ReadVector3(), reader.ReadVector3());
            node.Center = (node.Bounds.Min + node.Bounds.Max) * 0.5f;
            node.Children = new List<OCTreeNode>();

            int vertexCount = reader.ReadInt32();
            node.Vertices = new Vector3[vertexCount];
            for (int i = 0; i < vertexCount; i++)
                node.Vertices[i] = reader.ReadVector3();

            int indexCount = reader.ReadInt32();
            node.Indices = new int[indexCount];
            for (int i = 0; i < indexCount; i++)
                node.Indices[i] = reader.ReadInt32();

            // Same winding as IntermediateOCTreeNode.Build: second and third corners swapped.
            node.Planes = new Plane[indexCount / 3];
            for (int i = 0; i < node.Planes.Length; i++)
            {
                node.Planes[i] = new Plane(node.Vertices[node.Indices[i * 3]],
                    node.Vertices[node.Indices[(i * 3) + 2]], node.Vertices[node.Indices[(i * 3) + 1]]);
            }

            if (data != null)
            {
                data.OCTreeNodes.Add(node);
            }

            if (octree != null && !octree.NodeExistis(node.ID))
            {
                octree.Add(node);
            }

            return node;
        }

        /// <summary>
        /// Reads a loaded model back out of its vertex and index buffers. extractData picks the
        /// vertex elements copied (by usage). With transformMeshes, positions, normals, tangents,
        /// binormals and bounds are moved by each mesh's World, which becomes Identity. With
        /// includeOCTree the model's octree goes with the data. Meshes not loaded yet are skipped.
        /// </summary>
        public static NucleusModelData GetNucleusModelData(NucleusModel model, NucleusModelExtractData extractData, bool transformMeshes, bool includeOCTree)
        {
            var data = new NucleusModelData();
            data.Skinned = model.Skinned;
            data.SkinnedBones = model.SkinnedBones;
            data.AnimationClips = model.AnimationClips;
            data.BindPose = model.BindPose;

            int meshCount = 0;
            for (int m = 0; m < model.Meshes.Length; m++)
            {
                NucleusModelMesh mesh = model.Meshes[m];
                if (mesh == null)
                    continue;

                meshCount++;
                var meshData = new NucleusModelMeshData();
                meshData.BoneParentIndex = mesh.BoneParentIndex;
                meshData.World = mesh.World;
                meshData.BoundingSphere = mesh.BoundingSphere;
                meshData.BoundingBox = mesh.BoundingBox;
                meshData.NumVertices = mesh.NumVertices;
                meshData.PrimitiveCount = mesh.PrimitiveCount;
                meshData.StartIndex = mesh.StartIndex;
                meshData.VertexOffset = mesh.VertexOffset;

                meshData.Material = new NucleusModelMeshMaterialData();
                if (mesh.Material != null && mesh.Material.DiffuseTexture != null)
                {
                    meshData.Material.TextureEnabled = true;
                    meshData.Material.TexturePath = mesh.Material.DiffuseTexture.Name;
                }

                VertexDeclaration decl = mesh.VertexBuffer.VertexDeclaration;
                int stride = decl.VertexStride;
                foreach (var element in decl.GetVertexElements())
                {
                    if ((extractData & ExtractFlag(element.VertexElementUsage)) == 0)
                        continue;

                    var elementData = new NucleusModelMeshElementData();
                    elementData.Usage = element.VertexElementUsage;
                    elementData.Format = element.VertexElementFormat;
                    elementData.Array = GetElementArray(mesh.VertexBuffer, element.VertexElementFormat,
                        element.Offset + mesh.VertexOffset * stride, mesh.NumVertices, stride);
                    meshData.Elements.Add(elementData);
                }

                int indexCount = mesh.PrimitiveCount * 3;
                int[] indices = new int[indexCount];
                meshData.Indices.Size = mesh.IndexBuffer.IndexElementSize;
                if (meshData.Indices.Size == IndexElementSize.ThirtyTwoBits)
                {
                    mesh.IndexBuffer.GetData<int>(mesh.StartIndex * 4, indices, 0, indexCount);
                }
                else
                {
                    ushort[] shortIndices = new ushort[indexCount];
                    mesh.IndexBuffer.GetData<ushort>(mesh.StartIndex * 2, shortIndices, 0, indexCount);
                    for (int i = 0; i < indexCount; i++)
                        indices[i] = shortIndices[i];
                }
                meshData.Indices.Indices = indices;

                if (transformMeshes)
                {
                    Matrix world = mesh.World;
                    for (int e = 0; e < meshData.Elements.Count; e++)
                    {
                        var element = meshData.Elements[e];
                        if (element.Format != VertexElementFormat.Vector3)
                            continue;

                        Vector3[] values = (Vector3[])element.Array;
                        if (element.Usage == VertexElementUsage.Position)
                            Vector3.Transform(values, ref world, values);
                        else if (element.Usage == VertexElementUsage.Normal || element.Usage == VertexElementUsage.Tangent || element.Usage == VertexElementUsage.Binormal)
                            Vector3.TransformNormal(values, ref world, values);
                    }

                    meshData.BoundingSphere = mesh.BoundingSphere.Transform(world);
                    Vector3[] corners = mesh.BoundingBox.GetCorners();
                    Vector3.Transform(corners, ref world, corners);
                    meshData.BoundingBox = BoundingBox.CreateFromPoints(corners);
                    meshData.World = Matrix.Identity;
                }

                data.MeshData.Add(meshData);
                data.TotalVertices += mesh.NumVertices;
                data.TotalIndices += mesh.PrimitiveCount;
                data.IndexSize = meshData.Indices.Size;
            }
            data.TotalMeshes = meshCount;

            if (includeOCTree && model.OCTree != null)
            {
                data.OCTreeData.OCTree = model.OCTree;
                data.TotalOCTreeNodes = model.OCTree.TotalNodes;
            }

            return data;
        }

        /// <summary>
        /// Bones, clips and bind pose, in the layout NModel uses; a zero count leaves the member
        /// null.
        /// </summary>
        private static void ReadSkinning(BinaryReader reader, NucleusModelData data)
        {
            int boneCount = reader.ReadInt32();
            if (boneCount != 0)
            {
                data.Skinned = true;
                data.SkinnedBones = new List<SkinnedBone>(boneCount);
                for (int i = 0; i < boneCount; i++)
                {
                    Matrix inverseBind = reader.ReadMatrix();
                    int parentIndex = reader.ReadInt32();
                    string id = reader.ReadString();
                    data.SkinnedBones.Add(new SkinnedBone(inverseBind, parentIndex, id));
                }
            }

            int clipCount = reader.ReadInt32();
            if (clipCount != 0)
            {
                data.AnimationClips = new Dictionary<string, SkinnedAnimationClip>();
                for (int i = 0; i < clipCount; i++)
                {
                    string id = reader.ReadString();
                    int duration = reader.ReadInt32();

                    int trackCount = reader.ReadInt32();
                    var tracks = new Dictionary<int, BoneKeyFrameCollection>();
                    for (int t = 0; t < trackCount; t++)
                    {
                        int boneIndex = reader.ReadInt32();
                        int frameCount = reader.ReadInt32();
                        Frame_Skinned[] frames = new Frame_Skinned[frameCount];
                        for (int f = 0; f < frameCount; f++)
                        {
                            int frame = reader.ReadInt32();
                            Vector3 scale = reader.ReadVector3();
                            Quaternion rotation = reader.ReadQuaternion();
                            Vector3 translation = reader.ReadVector3();
                            frames[f] = new Frame_Skinned(frame, translation, scale, rotation);
                        }

                        var collection = new BoneKeyFrameCollection(data.SkinnedBones, boneIndex, frames);
                        tracks.Add(collection.BoneIndex, collection);
                    }

                    data.AnimationClips.Add(id, new SkinnedAnimationClip(duration, tracks, id));
                }
            }

            int bindPoseCount = reader.ReadInt32();
            if (bindPoseCount != 0)
            {
                data.BindPose = new Matrix[bindPoseCount];
                for (int i = 0; i < bindPoseCount; i++)
                    data.BindPose[i] = reader.ReadMatrix();
            }
        }

        private static BoundingSphere ReadBoundingSphere(BinaryReader reader)
        {
            Vector3 center = reader.ReadVector3();
            float radius = reader.ReadSingle();
            return new BoundingSphere(center, radius);
        }

        private static Array ReadElementArray(BinaryReader reader, VertexElementFormat format, int count)
        {
            switch (format)
            {
                case VertexElementFormat.Single:
                    {
                        float[] values = new float[count];
                        for (int i = 0; i < count; i++)
                            values[i] = reader.ReadSingle();
                        return values;
                    }
                case VertexElementFormat.Vector2:
                    {
                        Vector2[] values = new Vector2[count];
                        for (int i = 0; i < count; i++)
                            values[i] = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                        return values;
                    }
                case VertexElementFormat.Vector3:
                    {
                        Vector3[] values = new Vector3[count];
                        for (int i = 0; i < count; i++)
                            values[i] = reader.ReadVector3();
                        return values;
                    }
                case VertexElementFormat.Vector4:
                    {
                        Vector4[] values = new Vector4[count];
                        for (int i = 0; i < count; i++)
                            values[i] = new Vector4(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        return values;
                    }
                case VertexElementFormat.Color:
                    {
                        Color[] values = new Color[count];
                        for (int i = 0; i < count; i++)
                            values[i] = new Color(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
                        return values;
                    }
                case VertexElementFormat.Byte4:
                    {
                        byte4[] values = new byte4[count];
                        for (int i = 0; i < count; i++)
                            values[i] = new byte4(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
                        return values;
                    }
                default:
                    throw new NotSupportedException("Vertex element format " + format + " is not read from Nucleus models.");
            }
        }

        private static Array GetElementArray(VertexBuffer buffer, VertexElementFormat format, int offset, int count, int stride)
        {
            switch (format)
            {
                case VertexElementFormat.Single: return GetData<float>(buffer, offset, count, stride);
                case VertexElementFormat.Vector2: return GetData<Vector2>(buffer, offset, count, stride);
                case VertexElementFormat.Vector3: return GetData<Vector3>(buffer, offset, count, stride);
                case VertexElementFormat.Vector4: return GetData<Vector4>(buffer, offset, count, stride);
                case VertexElementFormat.Color: return GetData<Color>(buffer, offset, count, stride);
                case VertexElementFormat.Byte4: return GetData<byte4>(buffer, offset, count, stride);
                default:
                    throw new NotSupportedException("Vertex element format " + format + " is not read from Nucleus models.");
            }
        }

        private static T[] GetData<T>(VertexBuffer buffer, int offset, int count, int stride) where T : struct
        {
            T[] values = new T[count];
            buffer.GetData<T>(offset, values, 0, count, stride);
            return values;
        }

        private static NucleusModelExtractData ExtractFlag(VertexElementUsage usage)
        {
            switch (usage)
            {
                case VertexElementUsage.Position: return NucleusModelExtractData.Position;
                case VertexElementUsage.Normal: return NucleusModelExtractData.Normal;
                case VertexElementUsage.TextureCoordinate: return NucleusModelExtractData.TextureCoordinate;
                case VertexElementUsage.Tangent: return NucleusModelExtractData.Tangent;
                case VertexElementUsage.Binormal: return NucleusModelExtractData.Binormal;
                case VertexElementUsage.BlendWeight: return NucleusModelExtractData.BlendWeight;
                case VertexElementUsage.BlendIndices: return NucleusModelExtractData.BlendIndices;
                default: return 0;
            }
        }
    }
}
