/*
 * Holds a renderable set of meshes that share GPU vertex and index buffers, along with skinning,
 * bind-pose, bounding and octree data, and builds that set from several sources. The main
 * constructor creates one vertex buffer and one index buffer for the whole model. It then calls
 * MakeMesh for each mesh record, so each mesh writes its vertices and indices into its own offset
 * range of those shared buffers. Other constructors wrap an XNA Model's parts or a single pair of
 * buffers, and static generators build plane, cylinder, sphere and cone meshes on the graphics
 * device of Core.Instance. GetVerticesAndIndices reads geometry back from the GPU buffers into
 * flat CPU arrays, and Dispose releases the buffers and meshes once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Nucleus.Physics3D;
using System.Runtime.CompilerServices;

using static Nucleus.VertexExtensions;

namespace Nucleus
{
    public class NucleusModel : INDisposable, ISkinned
    {
        /// <summary>
        /// Vertex struct type chosen at load. MakeMesh compares it against four known vertex types
        /// to decide how to fill the shared vertex buffer, and writes no vertices for any other
        /// type.
        /// </summary>
        public Type VertexType { get; protected set; }

        public Matrix[] BindPose { get; set; }

        public NucleusModelLoadOptions LoadedOptions { get; protected set; }

        #region Skinning

        public bool Skinned { get; set; }

        public Dictionary<string, Skinning.SkinnedAnimationClip> AnimationClips { get; set; }
        /// <summary>
        /// Indexed by bone id in GetBoneAbsoluteTransform, so that id must be in range both for
        /// this list and for the actor's SkinTransforms array.
        /// </summary>
        public List<Skinning.SkinnedBone> SkinnedBones { get; set; }

        #endregion

        #region Loading

        private NucleusModelMesh[] meshes;
        public NucleusModelMesh[] Meshes
        {
            get
            {
                return this.meshes;
            }
            set
            {
                this.meshes = value;
            }
        }

        /// <summary>
        /// Inverting a bone's inverse bind pose recovers its bind-pose transform. Multiplying that
        /// by the actor's skin transform for the same bone yields the bone's current transform; in
        /// XNA row-vector order the bind pose is applied first. Only the main constructor sets
        /// SkinnedBones, so other construction paths leave it null here.
        /// </summary>
        public Matrix GetBoneAbsoluteTransform(int boneId, ActorControl actor)
        {
            return Matrix.Invert(SkinnedBones[boneId].InverseBindPose) * actor.SkinTransforms[boneId];
        }

        /// <summary>
        /// True only when the main constructor receives bounding-sphere data; in that case Meshes
        /// is sized by the sphere count and LoadStream is kept for later loading.
        /// </summary>
        public bool SupportOnDemandLoading { get; protected set; }

        public NucleusModelBoundingSphereData[] BoundingSphereData { get; set; }

        public NucleusFileStream LoadStream { get; set; }

        public VertexBuffer VertexBuffer { get; set; }

        public IndexBuffer IndexBuffer { get; set; }

        public System.IO.BinaryReader Reader { get; set; }

        public event SetIntNucleusModelMesh OnLoadedOnDemandMesh;

        /// <summary>
        /// Raises OnLoadedOnDemandMesh with the slot index and the mesh. It does not store the mesh
        /// in Meshes itself, and it does nothing when no handler is attached.
        /// </summary>
        public void LoadedOnDemandMesh(int index, NucleusModelMesh mesh)
        {
            if (OnLoadedOnDemandMesh != null)
            {
                OnLoadedOnDemandMesh(index, mesh);
            }
        }

        #endregion

        /// <summary>
        /// Leaves every member unset; the primitive generators use it and then assign Meshes
        /// directly.
        /// </summary>
        public NucleusModel()
        { }

        /// <summary>
        /// Builds the model from loaded data on the Core.Instance graphics device. A shared vertex
        /// buffer of data.TotalVertices vertices of vertexType and a shared index buffer of
        /// data.TotalIndices * 3 entries are created before any mesh is made, because MakeMesh
        /// writes into them.
        /// </summary>
        public NucleusModel(NucleusModelData data, Nucleus.NucleusFileStream stream, Type vertexType, NucleusModelLoadOptions options)
        {
            LoadedOptions = options;

            // Without sphere data every mesh record is loaded now, and the array holds exactly
            // MeshData.Count entries.
            if (data.SphereData == null)
            {
                this.Meshes = new NucleusModelMesh[data.MeshData.Count];
                SupportOnDemandLoading = false;
            }
            else
            {
                // With sphere data the array is sized by the sphere count, but the loop below
                // fills only the first MeshData.Count slots. Any further slots stay null here; for
                // example, 10 spheres and 3 mesh records leave slots 3 through 9 null.
                this.Meshes = new NucleusModelMesh[data.SphereData.Count];
                BoundingSphereData = data.SphereData.ToArray();
                SupportOnDemandLoading = true;
                LoadStream = stream;
            }

            // Skinning
            Skinned = data.Skinned;
            SkinnedBones = data.SkinnedBones;

            AnimationClips = data.AnimationClips;

            this.BindPose = data.BindPose;

            this.VertexType = vertexType;
            this.VertexBuffer = new VertexBuffer(Core.Instance.GraphicsDevice, vertexType, data.TotalVertices, BufferUsage.None);
            // The index element width comes from the data, while MakeMesh picks 32-bit or 16-bit
            // writes from each mesh record's own index size, so the two have to agree.
            this.IndexBuffer = new IndexBuffer(Core.Instance.GraphicsDevice, data.IndexSize, data.TotalIndices * 3, BufferUsage.None);
            
            for (int i = 0; i < data.MeshData.Count; i++)
            {
                var meshData = data.MeshData[i];
                // Each call writes this mesh's vertices and indices into the shared buffers and
                // returns a mesh that points at them; no custom effect is passed.
                NucleusModelMesh mesh = MakeMesh(this, meshData, this.VertexBuffer, this.IndexBuffer, null);

                this.Meshes[i] =  mesh;
            }

            // The octree is kept only when the data carries one; otherwise OCTree stays null.
            if (data.OCTreeData != null)
            {
                this.OCTree = data.OCTreeData.OCTree;
            }
        }

        /// <summary>
        /// This constructor is for internal use. Do not use it to load a normal model.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="vertexType"></param>
        public NucleusModel(NucleusModelData data, Type vertexType)
        {
            // Unlike the main constructor, this one ignores sphere data, skinning, bind pose, load
            // options and octree, and loads every mesh record at once into freshly created shared
            // buffers.
            this.Meshes = new NucleusModelMesh[data.MeshData.Count];
            SupportOnDemandLoading = false;
            this.VertexType = vertexType;
            this.VertexBuffer = new VertexBuffer(Core.Instance.GraphicsDevice, vertexType, data.TotalVertices, BufferUsage.None);
            this.IndexBuffer = new IndexBuffer(Core.Instance.GraphicsDevice, data.IndexSize, data.TotalIndices * 3, BufferUsage.None);

            for (int i = 0; i < data.MeshData.Count; i++)
            {
                var meshData = data.MeshData[i];
                NucleusModelMesh mesh = MakeMesh(this, meshData, this.VertexBuffer, this.IndexBuffer, null);

                this.Meshes[i] = mesh;
            }
        }

        /// <summary>
        /// Wraps the regular XNA Model with our NucleusModel
        /// </summary>
        /// <param name="model"></param>
        public NucleusModel(Microsoft.Xna.Framework.Graphics.Model model)
        {
            // Counts parts across all meshes first so the array can be allocated once at its final
            // size; each ModelMeshPart becomes one NucleusModelMesh.
            int meshCount = 0;
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                var mesh = model.Meshes[i];
                meshCount += mesh.MeshParts.Count;
            }

            this.Meshes = new NucleusModelMesh[meshCount];

            int meshIndex = 0;
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                var mesh = model.Meshes[i];

                for (int j = 0; j < mesh.MeshParts.Count; j++)
                {
                    var part = mesh.MeshParts[j];

                    // Each part reuses the XNA part's own buffers, effect and ranges. The
                    // model-level VertexBuffer and IndexBuffer stay null for this wrapper, so
                    // Dispose has no model-level buffers to release here.
                    NucleusModelMesh m = new NucleusModelMesh();

                    m.BoneParentIndex = mesh.ParentBone.Index;
                    m.Effect = part.Effect;
                    m.IndexBuffer = part.IndexBuffer;
                    m.NumVertices = part.NumVertices;
                    m.PrimitiveCount = part.PrimitiveCount;
                    m.StartIndex = part.StartIndex;
                    m.VertexBuffer = part.VertexBuffer;
                    m.VertexOffset = part.VertexOffset;
                    // Parts of the same XNA mesh all receive that mesh's bounding sphere, since
                    // XNA keeps bounds per mesh rather than per part.
                    m.BoundingSphere = mesh.BoundingSphere;

                    this.Meshes[meshIndex++] = m;
                }
            }
        }

        /// <summary>
        /// Wraps existing buffers as one mesh that draws all of them from the start; for example,
        /// 36 indices give PrimitiveCount 12. The buffers are attached only to the mesh, not to
        /// this model's VertexBuffer and IndexBuffer properties, and VertexType stays unset.
        /// </summary>
        public NucleusModel(VertexBuffer vBuffer, IndexBuffer iBuffer)
        {
            NucleusModelMesh mesh = new NucleusModelMesh();
            this.meshes = new NucleusModelMesh[]{ mesh };
            mesh.VertexBuffer = vBuffer;
            mesh.IndexBuffer = iBuffer;
            mesh.NumVertices = vBuffer.VertexCount;
            mesh.PrimitiveCount = iBuffer.IndexCount / 3;
            mesh.StartIndex = 0;
            mesh.VertexOffset = 0;
            mesh.World = Matrix.Identity;
        }

        /// <summary>
        /// Copies a mesh record's ranges, bounds and world matrix into a new mesh bound to the
        /// given shared buffers. It uploads the record's indices at StartIndex and its vertices at
        /// VertexOffset, then hands everything to IrisUtil.UpdateNucleusModelMesh. Because several
        /// meshes share the buffers, overlapping StartIndex or VertexOffset ranges would overwrite
        /// each other's data.
        /// </summary>
        public static NucleusModelMesh MakeMesh(NucleusModel model, NucleusModelMeshData mesh, VertexBuffer vBuffer, IndexBuffer iBuffer, Effect customEffect)
        {
            NucleusModelMesh result = new NucleusModelMesh();

            result.BoneParentIndex = mesh.BoneParentIndex;
            result.BoundingBox = mesh.BoundingBox;
            result.BoundingSphere = mesh.BoundingSphere;
            result.NumVertices = mesh.NumVertices;
            result.PrimitiveCount = mesh.PrimitiveCount;
            result.StartIndex = mesh.StartIndex;
            result.VertexOffset = mesh.VertexOffset;
            result.World = mesh.World;
            result.IndexBuffer = iBuffer;

            result.VertexBuffer = vBuffer;

            // 32-bit indices upload directly at byte offset 4 * StartIndex, writing PrimitiveCount
            // * 3 values. StartIndex 30 with 10 triangles writes 30 ints starting at byte 120.
            if (mesh.Indices.Size == IndexElementSize.ThirtyTwoBits)
            {
                iBuffer.SetData<Int32>(sizeof(Int32) * mesh.StartIndex, mesh.Indices.Indices, 0, mesh.PrimitiveCount * 3);
            }
            else
            {
                // 16-bit buffers receive a narrowed copy in which each int is cast to ushort, so
                // source values must fit in 0..65535. Here the whole Indices array is written, at
                // byte offset 2 * StartIndex.
                ushort[] indBuf = new ushort[mesh.Indices.Indices.Length];
                for (int i = 0; i < mesh.Indices.Indices.Length; i++)
                {
                    indBuf[i] = (ushort)mesh.Indices.Indices[i];
                }
                iBuffer.SetData<ushort>(sizeof(ushort) * mesh.StartIndex, indBuf, 0, indBuf.Length);
            }

            // n sizes every vertex array below, so no element list may hold more entries than
            // NumVertices, or indexing verts[i] throws.
            int n = mesh.NumVertices;

            Type tangBinormVertexType = typeof(VertexPositionNormalTextureTangentBinormal);
            Type tangBinormVertexTypeSkinned = typeof(VertexPositionNormalTextureTangentBinormalSkinned);
            Type normDefVertexType = typeof(VertexPositionNormalTexture);
            Type normDefVertexTypeSkinned = typeof(VertexPositionNormalTextureSkinned);

            // Each branch fills a local array of the model's vertex struct from the record's
            // element lists, one list per usage, with entry i belonging to vertex i. It then
            // writes that array at byte offset VertexOffset * stride. Usages the struct has no
            // field for fall to the default case, and fields with no list keep their default
            // values.
            if (model.VertexType == tangBinormVertexType)
            {
                VertexPositionNormalTextureTangentBinormal[] verts = new VertexPositionNormalTextureTangentBinormal[n];

                for (int e = 0; e < mesh.Elements.Count; ++e)
                {
                    var element = mesh.Elements[e];

                    for (int i = 0; i < element.Array.Count; ++i)
                    {
                        System.Collections.IList list = element.Array;
                        object element_i = list[i];

                        switch (element.Usage)
                        {
                            case VertexElementUsage.Position:
                                verts[i].Position = (Vector3)element_i;
                                break;
                            case VertexElementUsage.Normal:
                                verts[i].Normal = (Vector3)element_i;
                                break;
                            case VertexElementUsage.TextureCoordinate:
                                // Two-component coordinates are copied as is, three-component ones
                                // keep X and Z and drop Y, and any other format leaves the
                                // coordinate at its default.
                                if (element.Format == VertexElementFormat.Vector2)
                                {
                                    verts[i].TextureCoordinate = (Vector2)element_i;
                                }
                                else if (element.Format == VertexElementFormat.Vector3)
                                {
                                    Vector3 vec = (Vector3)element_i;
                                    verts[i].TextureCoordinate = new Vector2(vec.X, vec.Z);
                                }
                                break;
                            case VertexElementUsage.Tangent:
                                verts[i].Tangent = (Vector3)element_i;
                                break;
                            case VertexElementUsage.Binormal:
                                verts[i].Binormal = (Vector3)element_i;
                                break;
                            default:
                                break;
                        }
                    }
                }

                // The destination byte offset scales the vertex offset by the stride: if the
                // stride were 32 bytes, VertexOffset 100 would start at byte 3200.
                vBuffer.SetData<VertexPositionNormalTextureTangentBinormal>(VertexPositionNormalTextureTangentBinormal.VertexDeclaration.VertexStride * mesh.VertexOffset, verts, 0, mesh.NumVertices, VertexPositionNormalTextureTangentBinormal.VertexDeclaration.VertexStride);
            }
            else if (model.VertexType == tangBinormVertexTypeSkinned)
            {
                VertexPositionNormalTextureTangentBinormalSkinned[] verts = new VertexPositionNormalTextureTangentBinormalSkinned[n];

                for (int e = 0; e < mesh.Elements.Count; ++e)
                {
                    var element = mesh.Elements[e];

                    for (int i = 0; i < element.Array.Count; ++i)
                    {
                        System.Collections.IList list = element.Array;
                        object element_i = list[i];

                        switch (element.Usage)
                        {
                            case VertexElementUsage.Position:
                                verts[i].Position = (Vector3)element_i;
                                break;
                            case VertexElementUsage.Normal:
                                verts[i].Normal = (Vector3)element_i;
                                break;
                            case VertexElementUsage.TextureCoordinate:
                                if (element.Format == VertexElementFormat.Vector2)
                                {
                                    verts[i].TextureCoordinate = (Vector2)element_i;
                                }
                                else if (element.Format == VertexElementFormat.Vector3)
                                {
                                    Vector3 vec = (Vector3)element_i;
                                    verts[i].TextureCoordinate = new Vector2(vec.X, vec.Z);
                                }
                                break;
                            case VertexElementUsage.Tangent:
                                verts[i].Tangent = (Vector3)element_i;
                                break;
                            case VertexElementUsage.Binormal:
                                verts[i].Binormal = (Vector3)element_i;
                                break;
                            case VertexElementUsage.BlendIndices:
                                // Blend indices arrive boxed as byte4 and blend weights as
                                // Vector4; a list holding any other boxed type makes the unboxing
                                // cast throw.
                                byte4 byteFour = (byte4)element_i;
                                verts[i].Indices = byteFour;
                                break;
                            case VertexElementUsage.BlendWeight:
                                verts[i].BlendWeights = (Vector4)element_i;
                                break;
                            default:
                                break;
                        }
                    }
                }

                vBuffer.SetData<VertexPositionNormalTextureTangentBinormalSkinned>(VertexPositionNormalTextureTangentBinormalSkinned.VertexDeclaration.VertexStride * mesh.VertexOffset, verts, 0, mesh.NumVertices, VertexPositionNormalTextureTangentBinormalSkinned.VertexDeclaration.VertexStride);
            }
            else if (model.VertexType == normDefVertexType)
            {
                VertexPositionNormalTexture[] verts = new VertexPositionNormalTexture[n];

                for (int e = 0; e < mesh.Elements.Count; ++e)
                {
                    var element = mesh.Elements[e];

                    for (int i = 0; i < element.Array.Count; ++i)
                    {
                        System.Collections.IList list = element.Array;
                        object element_i = list[i];

                        switch (element.Usage)
                        {
                            case VertexElementUsage.Position:
                                verts[i].Position = (Vector3)element_i;
                                break;
                            case VertexElementUsage.Normal:
                                verts[i].Normal = (Vector3)element_i;
                                break;
                            case VertexElementUsage.TextureCoordinate:
                                // This branch casts texture coordinates straight to Vector2
                                // without checking the format, so the list must hold Vector2
                                // values.
                                verts[i].TextureCoordinate = (Vector2)element_i;
                                break;
                            default:
                                break;
                        }
                    }
                }

                vBuffer.SetData<VertexPositionNormalTexture>(VertexPositionNormalTexture.VertexDeclaration.VertexStride * mesh.VertexOffset, verts, 0, mesh.NumVertices, VertexPositionNormalTexture.VertexDeclaration.VertexStride);
            }
            else if (model.VertexType == normDefVertexTypeSkinned)
            {
                VertexPositionNormalTextureSkinned[] verts = new VertexPositionNormalTextureSkinned[n];

                for (int e = 0; e < mesh.Elements.Count; ++e)
                {
                    var element = mesh.Elements[e];

                    for (int i = 0; i < element.Array.Count; ++i)
                    {
                        System.Collections.IList list = element.Array;
                        object element_i = list[i];

                        switch (element.Usage)
                        {
                            case VertexElementUsage.Position:
                                verts[i].Position = (Vector3)element_i;
                                break;
                            case VertexElementUsage.Normal:
                                verts[i].Normal = (Vector3)element_i;
                                break;
                            case VertexElementUsage.TextureCoordinate:
                                verts[i].TexCoord = (Vector2)element_i;
                                break;
                            case VertexElementUsage.BlendIndices:
                                byte4 byteFour = (byte4)element_i;
                                verts[i].Indices = byteFour;
                                break;
                            case VertexElementUsage.BlendWeight:
                                verts[i].BlendWeights = (Vector4)element_i;
                                break;
                            default:
                                break;
                        }
                    }
                }

                vBuffer.SetData<VertexPositionNormalTextureSkinned>(VertexPositionNormalTextureSkinned.VertexDeclaration.VertexStride * mesh.VertexOffset, verts, 0, mesh.NumVertices, VertexPositionNormalTextureSkinned.VertexDeclaration.VertexStride);
            }

            // Called only after both buffers are filled, with the original record and the custom
            // effect, which the constructors in this class pass as null.
            IrisUtil.UpdateNucleusModelMesh(model, result, mesh, customEffect);

            return result;
        }

        #region Physics data

        /// <summary>
        /// Set only by the main constructor, and only when the loaded data carries an octree.
        /// </summary>
        public OCTree OCTree { get; protected set; }

        #endregion

        #region Disposable code

        /// <summary>
        /// Disposed flag
        /// </summary>
        protected bool disposed = false;

        public bool IsDisposed
        {
            get { return this.disposed; }
        }

        /// <summary>
        /// Called when [dispose].
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Runs under a lock on this instance and returns early when already disposed, so a
            // repeated call releases nothing a second time.
            lock (this)
            {
                if (this.disposed)
                {
                    return;
                }

                // Dispose() passes true. The shared buffers are released first, then each non-null
                // mesh, and Meshes becomes null, so code reading Meshes after disposal finds null.
                if (disposing)
                {
                    // Release managed resources here.
                    if (this.VertexBuffer != null)
                    {
                        this.VertexBuffer.Dispose();
                    }
                    if (this.IndexBuffer != null)
                    {
                        this.IndexBuffer.Dispose();
                    }
                    // Null slots, such as on-demand entries that were never filled, are skipped.
                    for (int i = 0; i < this.Meshes.Length; i++)
                    {
                        NucleusModelMesh mesh = this.Meshes[i];
                        if (mesh != null)
                        {
                            mesh.Dispose();
                        }
                    }
                    this.Meshes = null;
                }

                // Remember that this instance has been disposed.
                this.disposed = true;
            }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the resources have just been released.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Primitives
        /// <summary>
        /// Builds a square in the XY plane at Z = 0 facing +Z, with corners at ±size, so each edge
        /// is 2 * size long. Texture V grows downward, so the corner at (-size, size) gets UV
        /// (0,0), and triangles (0,1,2) and (2,3,0) cover the square.
        /// </summary>
        public static NucleusModel GeneratePlaneMesh(float size, Effect fx)
        {
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[4];
            vertices[0] = new VertexPositionNormalTexture(new Vector3(size, -size, 0), new Vector3(0, 0, 1), new Vector2(1, 1));
            vertices[1] = new VertexPositionNormalTexture(new Vector3(-size, -size, 0), new Vector3(0, 0, 1), new Vector2(0, 1));
            vertices[2] = new VertexPositionNormalTexture(new Vector3(-size, size, 0), new Vector3(0, 0, 1), new Vector2(0, 0));
            vertices[3] = new VertexPositionNormalTexture(new Vector3(size, size, 0), new Vector3(0, 0, 1), new Vector2(1, 0));

            short[] indices = new short[6];
            indices[0] = 0;
            indices[1] = 1;
            indices[2] = 2;
            indices[3] = 2;
            indices[4] = 3;
            indices[5] = 0;

            VertexBuffer vb = new VertexBuffer(Core.Instance.GraphicsDevice, VertexPositionNormalTexture.VertexDeclaration,
                           vertices.Length, BufferUsage.None);
            vb.SetData<VertexPositionNormalTexture>(vertices);

            IndexBuffer ib = new IndexBuffer(Core.Instance.GraphicsDevice,
                           IndexElementSize.SixteenBits,
                           indices.Length, BufferUsage.None);
            ib.SetData<short>(indices);

            NucleusModelMesh mesh = new NucleusModelMesh();
            mesh.VertexBuffer = vb;
            mesh.IndexBuffer = ib;
            mesh.NumVertices = vb.VertexCount;
            mesh.PrimitiveCount = indices.Length / 3;
            mesh.StartIndex = 0;
            mesh.VertexOffset = 0;
            // The box spans ±size on all three axes, including Z, even though the quad itself is
            // flat.
            mesh.BoundingBox = new BoundingBox(new Vector3(-size), new Vector3(size));
            mesh.BoundingSphere = new BoundingSphere(Vector3.Zero, size);

            NucleusModel model = new NucleusModel();
            model.Meshes = new NucleusModelMesh[] { mesh };

            // Effect setup runs only when a render manager exists. When fx is null, the manager's
            // ApplyEffect is also called; a given fx is only passed to UpdateNucleusModelMesh.
            if (Core.Instance.IrisRenderManager != null)
            {
                IrisUtil.UpdateNucleusModelMesh(mesh, fx);
                if (fx == null)
                {
                    Core.Instance.IrisRenderManager.ApplyEffect(model, mesh);
                }
            }
            return model;
        }

        /// <summary>
        /// Builds a closed cylinder centred at the origin along Y, from 2 * tessellation side
        /// vertices plus two caps of tessellation vertices each. For tessellation 4 this gives 16
        /// vertices and 12 triangles: 8 on the sides and 2 per cap. No bounding volumes or effect
        /// are set.
        /// </summary>
        public static NucleusModel GenerateCylinderMesh(float height, float diameter, int tessellation)
        {
            if (tessellation < 3)
                throw new ArgumentOutOfRangeException("tesselation");

            // Halved so the sides run from -height/2 to +height/2.
            height /= 2;

            NucleusModel model = new NucleusModel();

            float radius = diameter / 2;

            List<VertexPositionNormal> vertices = new List<VertexPositionNormal>();
            List<ushort> indices = new List<ushort>();

            // Create the sides
            for (short i = 0; i < tessellation; i++)
            {
                Vector3 normal = GetCircleVector(i, tessellation);

                // Side vertices alternate top then bottom, so vertex 2i lies on the top rim and
                // 2i+1 on the bottom rim of slice i, both using the horizontal circle direction as
                // normal.
                vertices.Add(new VertexPositionNormal(normal * radius + Vector3.Up * height, normal));
                vertices.Add(new VertexPositionNormal(normal * radius + Vector3.Down * height, normal));

                indices.Add((ushort)(i * 2));
                indices.Add((ushort)(i * 2 + 1));
                // Indices wrap modulo 2 * tessellation so the last slice joins slice 0: with
                // tessellation 4 the last quad uses triangles 6, 7, 0 and 7, 1, 0.
                indices.Add((ushort)((i * 2 + 2) % (tessellation * 2)));

                indices.Add((ushort)(i * 2 + 1));
                indices.Add((ushort)((i * 2 + 3) % (tessellation * 2)));
                indices.Add((ushort)((i * 2 + 2) % (tessellation * 2)));
            }



            // Cap it
            CreateCap(indices, vertices, tessellation, height, radius, Vector3.Up);
            CreateCap(indices, vertices, tessellation, height, radius, Vector3.Down);

            // Every index is a ushort, so the vertex count must stay within 16-bit range; the
            // index buffer is created 16-bit to match.
            VertexBuffer vb = new VertexBuffer(Core.Instance.GraphicsDevice, typeof(VertexPositionNormal), vertices.Count, BufferUsage.None);
            vb.SetData<VertexPositionNormal>(vertices.ToArray());

            IndexBuffer ib = new IndexBuffer(Core.Instance.GraphicsDevice,
                           IndexElementSize.SixteenBits,
                           indices.Count, BufferUsage.None);
            ib.SetData<ushort>(indices.ToArray());

            NucleusModelMesh mesh = new NucleusModelMesh();
            mesh.VertexBuffer = vb;
            mesh.IndexBuffer = ib;
            mesh.NumVertices = vertices.Count;
            mesh.PrimitiveCount = indices.Count / 3;
            mesh.StartIndex = 0;
            mesh.VertexOffset = 0;
            model.Meshes = new NucleusModelMesh[] { mesh };
            return model;
        }

        /// <summary>
        /// Builds a UV sphere centred at the origin: a bottom pole, tessellation - 1 latitude rings
        /// of 2 * tessellation vertices each, and a top pole. For tessellation 3 that is 1 + 2 * 6
        /// + 1 = 14 vertices and 6 + 12 + 6 = 24 triangles.
        /// </summary>
        public static NucleusModel GenerateSphereMesh(float diameter, int tessellation)
        {
            if (tessellation < 3)
                throw new ArgumentOutOfRangeException("tesselation");

            int verticalSegments = tessellation;
            int horizontalSegments = tessellation * 2;

            float radius = diameter / 2;

            NucleusModel model = new NucleusModel();

            List<VertexPositionNormal> vertices = new List<VertexPositionNormal>();
            List<ushort> indices = new List<ushort>();

            // Start with a single vertex at the bottom of the sphere.
            vertices.Add(new VertexPositionNormal(Vector3.Down * radius, Vector3.Down));

            // Create rings of vertices at progressively higher latitudes.
            for (int i = 0; i < verticalSegments - 1; i++)
            {
                // Ring i sits at latitude (i + 1) * pi / tessellation - pi / 2, so with
                // tessellation 3 the rings lie at -pi/6 and +pi/6. The poles themselves are left
                // to the single vertices.
                float latitude = ((i + 1) * MathHelper.Pi / verticalSegments) - MathHelper.PiOver2;

                float dy = (float)Math.Sin(latitude);
                float dxz = (float)Math.Cos(latitude);

                // Create a single ring of vertices at this latitude.
                for (int j = 0; j < horizontalSegments; j++)
                {
                    float longitude = j * MathHelper.TwoPi / horizontalSegments;

                    float dx = (float)Math.Cos(longitude) * dxz;
                    float dz = (float)Math.Sin(longitude) * dxz;

                    // The unit direction serves as the normal and, scaled by the radius, as the
                    // position.
                    Vector3 normal = new Vector3(dx, dy, dz);

                    vertices.Add(new VertexPositionNormal(normal * radius, normal));
                }
            }

            // Finish with a single vertex at the top of the sphere.
            vertices.Add(new VertexPositionNormal(Vector3.Up * radius, Vector3.Up));

            // Create a fan connecting the bottom vertex to the bottom latitude ring.
            for (int i = 0; i < horizontalSegments; i++)
            {
                indices.Add(0);
                // Ring vertices start at index 1 because index 0 is the bottom pole, and (i + 1) %
                // horizontalSegments closes the fan back to the first ring vertex.
                indices.Add((ushort)(1 + (i + 1) % horizontalSegments));
                indices.Add((ushort)(1 + i));
            }

            // Fill the sphere body with triangles joining each pair of latitude rings.
            for (int i = 0; i < verticalSegments - 2; i++)
            {
                for (int j = 0; j < horizontalSegments; j++)
                {
                    // Vertex (ring r, column c) sits at index 1 + r * horizontalSegments + c. Each
                    // cell between ring i and ring i + 1 becomes two triangles, giving
                    // tessellation - 2 bands between the tessellation - 1 rings.
                    int nextI = i + 1;
                    int nextJ = (j + 1) % horizontalSegments;

                    indices.Add((ushort)(1 + (i * horizontalSegments) + j));
                    indices.Add((ushort)(1 + (i * horizontalSegments) + nextJ));
                    indices.Add((ushort)(1 + (nextI * horizontalSegments) + j));

                    indices.Add((ushort)(1 + (i * horizontalSegments) + nextJ));
                    indices.Add((ushort)(1 + (nextI * horizontalSegments) + nextJ));
                    indices.Add((ushort)(1 + (nextI * horizontalSegments) + j));
                }
            }

            // Create a fan connecting the top vertex to the top latitude ring.
            for (int i = 0; i < horizontalSegments; i++)
            {
                // The top pole is the last vertex, and the top ring occupies the
                // horizontalSegments indices just before it, counted backwards from vertices.Count
                // - 2. With 14 vertices the pole is 13 and the ring is 7 through 12.
                indices.Add((ushort)(vertices.Count - 1));
                indices.Add((ushort)(vertices.Count - 2 - (i + 1) % horizontalSegments));
                indices.Add((ushort)(vertices.Count - 2 - i));
            }





            VertexBuffer vb = new VertexBuffer(Core.Instance.GraphicsDevice, typeof(VertexPositionNormal), vertices.Count, BufferUsage.None);
            vb.SetData<VertexPositionNormal>(vertices.ToArray());

            IndexBuffer ib = new IndexBuffer(Core.Instance.GraphicsDevice,
                           IndexElementSize.SixteenBits,
                           indices.Count, BufferUsage.None);
            ib.SetData<ushort>(indices.ToArray());

            NucleusModelMesh mesh = new NucleusModelMesh();
            mesh.VertexBuffer = vb;
            mesh.IndexBuffer = ib;
            mesh.NumVertices = vertices.Count;
            mesh.PrimitiveCount = indices.Count / 3;
            mesh.StartIndex = 0;
            mesh.VertexOffset = 0;
            // Of the cylinder, sphere and cone generators, only the sphere sets bounds, taken from
            // its radius; the box is the one enclosing that sphere.
            mesh.BoundingSphere = new BoundingSphere(Vector3.Zero, radius);
            mesh.BoundingBox = BoundingBox.CreateFromSphere(mesh.BoundingSphere);

            model.Meshes = new NucleusModelMesh[] { mesh };
            // Unlike the plane, the sphere always passes a null effect and then asks the render
            // manager to apply one, when a manager exists.
            if (Core.Instance.IrisRenderManager != null)
            {
                IrisUtil.UpdateNucleusModelMesh(mesh, null);
                Core.Instance.IrisRenderManager.ApplyEffect(model, mesh);
            }
            return model;
        }

        /// <summary>
        /// Builds a truncated cone along Y, with diameter at the bottom and topThickness at the
        /// top; topThickness 0 collapses the top rim to a single apex point. A zero height throws,
        /// and each cap is added only when its radius is non-zero. A pointed cone with tessellation
        /// 8 therefore has 16 side vertices plus 8 bottom-cap vertices.
        /// </summary>
        public static NucleusModel GenerateConeMesh(float height, float diameter, float topThickness, int tessellation)
        {
            if (tessellation < 3)
                throw new ArgumentOutOfRangeException("tesselation");

            if (height == 0)
                throw new ArgumentOutOfRangeException("height");

            height /= 2;

            NucleusModel model = new NucleusModel();

            float radius = diameter / 2;
            float topRadius = topThickness / 2;

            List<VertexPositionNormal> vertices = new List<VertexPositionNormal>();
            List<ushort> indices = new List<ushort>();

            // Create the sides
            for (short i = 0; i < tessellation; i++)
            {
                Vector3 normal = GetCircleVector(i, tessellation);

                // Side normals are the same horizontal circle directions as the cylinder's and
                // ignore the slope between the two radii.
                vertices.Add(new VertexPositionNormal(normal * topRadius + Vector3.Up * height, normal));
                vertices.Add(new VertexPositionNormal(normal * radius + Vector3.Down * height, normal));

                indices.Add((ushort)(i * 2));
                indices.Add((ushort)(i * 2 + 1));
                indices.Add((ushort)((i * 2 + 2) % (tessellation * 2)));

                indices.Add((ushort)(i * 2 + 1));
                indices.Add((ushort)((i * 2 + 3) % (tessellation * 2)));
                indices.Add((ushort)((i * 2 + 2) % (tessellation * 2)));
            }

            // Cap it
            if (topRadius != 0)
            {
                CreateCap(indices, vertices, tessellation, height, topRadius, Vector3.Up);
            }

            if (radius != 0)
            {
                CreateCap(indices, vertices, tessellation, height, radius, Vector3.Down);
            }

            VertexBuffer vb = new VertexBuffer(Core.Instance.GraphicsDevice, typeof(VertexPositionNormal), vertices.Count, BufferUsage.None);
            vb.SetData<VertexPositionNormal>(vertices.ToArray());

            IndexBuffer ib = new IndexBuffer(Core.Instance.GraphicsDevice,
                           IndexElementSize.SixteenBits,
                           indices.Count, BufferUsage.None);
            ib.SetData<ushort>(indices.ToArray());

            NucleusModelMesh mesh = new NucleusModelMesh();
            mesh.VertexBuffer = vb;
            mesh.IndexBuffer = ib;
            mesh.NumVertices = vertices.Count;
            mesh.PrimitiveCount = indices.Count / 3;
            mesh.StartIndex = 0;
            mesh.VertexOffset = 0;
            model.Meshes = new NucleusModelMesh[] { mesh };
            return model;
        }

        /// <summary>
        /// Helper method computes a point on a circle.
        /// </summary>
        static Vector3 GetCircleVector(int i, int tessellation)
        {
            // Angle i * 2pi / tessellation on the XZ plane gives a unit vector; for tessellation 4
            // and i = 1 the result is about (0, 0, 1).
            float angle = i * MathHelper.TwoPi / tessellation;

            float dx = (float)Math.Cos(angle);
            float dz = (float)Math.Sin(angle);

            return new Vector3(dx, 0, dz);
        }

        /// <summary>
        /// Helper method creates a circular pile of triangle indices.
        /// </summary>
        static void CreateCap(List<ushort> indices, List<VertexPositionNormal> vertices, int tessellation, float height, float radius, Vector3 normal)
        {
            // Create cap indices.
            int vertCount = vertices.Count;
            // vertCount is read before the cap vertices are appended below, so these indices refer
            // to vertices added afterwards. The fan from the first cap vertex yields tessellation
            // - 2 triangles, for example 2 for tessellation 4.
            for (int i = 0; i < tessellation - 2; i++)
            {
                // Winding is reversed for caps whose normal does not point up, so the bottom cap
                // faces down while using the same vertex order.
                if (normal.Y > 0)
                {
                    indices.Add((ushort)(vertCount));
                    indices.Add((ushort)(vertCount + (i + 1) % tessellation));
                    indices.Add((ushort)(vertCount + (i + 2) % tessellation));
                }
                else
                {
                    indices.Add((ushort)(vertCount));
                    indices.Add((ushort)(vertCount + (i + 2) % tessellation));
                    indices.Add((ushort)(vertCount + (i + 1) % tessellation));
                }
            }

            for (int i = 0; i < tessellation; i++)
            {
                Vector3 circleVec = GetCircleVector(i, tessellation);
                // Cap vertices repeat the rim positions but carry the cap's flat normal instead of
                // the side normal, which is why each cap adds its own vertices.
                Vector3 position = circleVec * radius + normal * height;
                vertices.Add(new VertexPositionNormal(position, normal));
            }
        }

        /// <summary>
        /// Flattens all non-null meshes into one vertex array and one index array, shifting each
        /// mesh's indices by the number of vertices collected before it. Every mesh's buffers must
        /// allow GetData, since the geometry is read back from the GPU.
        /// </summary>
        public static void GetVerticesAndIndices(NucleusModel collisionModel, out Vector3[] vertices, out int[] indices)
        {
            System.Collections.Generic.List<Vector3> verticesL = new System.Collections.Generic.List<Vector3>();
            System.Collections.Generic.List<int> indicesL = new System.Collections.Generic.List<int>();

            for (int i = 0; i < collisionModel.Meshes.Length; i++)
            {
                NucleusModelMesh mesh = collisionModel.Meshes[i];

                if (mesh != null)
                {
                    GetVerticesAndIndicesFromMesh(mesh, verticesL, indicesL);
                }
            }


            vertices = verticesL.ToArray();
            indices = indicesL.ToArray();
        }

        public static void GetVerticesAndIndicesFromMesh(NucleusModelMesh mesh, System.Collections.Generic.List<Vector3> vertices, System.Collections.Generic.IList<int> indices)
        {
            // vertOffset rebases this mesh's indices: if 4 vertices were already collected, this
            // mesh's index 0 becomes 4.
            int vertOffset = vertices.Count;
            Vector3[] verts = new Vector3[mesh.NumVertices];
            var stride = mesh.VertexBuffer.VertexDeclaration.VertexStride;

            var decl = mesh.VertexBuffer.VertexDeclaration;

            foreach (var element in decl.GetVertexElements())
            {
                if (element.VertexElementUsage == VertexElementUsage.Position)
                {
                    // Reads only the Position element of each vertex, starting at the element's
                    // offset within the vertex plus VertexOffset whole vertices and stepping by
                    // the stride. If the declaration has no Position element, verts stays all zero
                    // vectors.
                    mesh.VertexBuffer.GetData<Vector3>(element.Offset + mesh.VertexOffset * stride, verts, 0, mesh.NumVertices, stride);
                }
            }

            Matrix transform = mesh.World;
            // Positions are transformed in place by the mesh's World matrix before being
            // collected.
            Vector3.Transform(verts, ref transform, verts);

            vertices.AddRange(verts);

            if (mesh.IndexBuffer.IndexElementSize == IndexElementSize.ThirtyTwoBits)
            {
                Int32[] inds = new Int32[mesh.PrimitiveCount * 3];
                // The byte offset is StartIndex times the index width, 4 bytes here and 2 in the
                // 16-bit branch, matching how MakeMesh wrote the indices.
                mesh.IndexBuffer.GetData<Int32>(mesh.StartIndex * 4, inds, 0, mesh.PrimitiveCount * 3);

                for (int j = 0; j < inds.Length; j++)
                {
                    indices.Add(vertOffset + inds[j]);
                }
            }
            else
            {
                ushort[] inds = new ushort[mesh.PrimitiveCount * 3];
                mesh.IndexBuffer.GetData<ushort>(mesh.StartIndex * 2, inds, 0, mesh.PrimitiveCount * 3);

                for (int j = 0; j < inds.Length; j++)
                {
                    indices.Add(vertOffset + inds[j]);
                }
            }
        }

        #endregion
    }
}
