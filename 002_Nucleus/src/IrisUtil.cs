/*
 * Turns an actor's model into a cached NucleusModel and sets up the materials and effects on its
 * meshes. GetNucleusModel stores its result in actor.NucleusModel, so later calls return that
 * model and ignore the effect and data they are given. A model that is already a NucleusModel is
 * reused as is, with materials added to meshes that lack one. An XNA Model, or the Model inside an
 * NModel, is flattened so that each ModelMeshPart becomes one NucleusModelMesh sharing the part's
 * buffers. The data overload hands each existing mesh to UpdateNucleusModelMesh, which requests
 * diffuse textures whose result arrives through the LoadTexture callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Nucleus;
using Nucleus.Rendering;

namespace Nucleus
{
    /// <summary>
    /// IRIS utility class, provides methods to load assets, etc
    /// </summary>
    public static class IrisUtil
    {
        /// <summary>
        /// Updates the nucleus model mesh with data related
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="data"></param>
        public static void UpdateNucleusModelMesh( NucleusModel model, NucleusModelMesh mesh, NucleusModelMeshData data, Effect customEffect )
        {
            // Only a mesh with no material is set up, so a second call on the same mesh changes
            // nothing and keeps its effect and texture.
            if ( mesh.Material == null )
            {
                mesh.Material = new RenderingMaterial( mesh );
                if ( customEffect == null )
                {
                    // With no custom effect, the render manager's ApplyEffect chooses and assigns
                    // the effect for this mesh of this model.
                    Nucleus.Rendering.IIrisRenderManager rm = Core.Instance.IrisRenderManager;
                    rm.ApplyEffect( model, mesh );
                }
                else
                {
                    // The custom effect goes to the material first, and mesh.Effect is then read
                    // back from the material so the mesh uses whatever effect the material holds
                    // after NewEffect.
                    mesh.Material.NewEffect( customEffect, true );
                    mesh.Effect = mesh.Material.Effect;
                }

                // A texture is requested only when the mesh data enables it and the model was not
                // loaded with UseNtexTextures; otherwise the new material keeps its default
                // diffuse texture.
                if ( data.Material.TextureEnabled == true )
                {
                    // The path and the target material travel together as the callback state;
                    // being a struct, a boxed copy is what the content manager passes back.
                    LoadTextureData dat = new LoadTextureData();
                    dat.Path = data.Material.TexturePath;
                    dat.Material = mesh.Material;
                    if ( model.LoadedOptions.UseNtexTextures == false )
                    {
                        // The material gets its texture only when LoadTexture runs with this
                        // state, not when this line returns.
                        Core.Instance.ContentManager.Load<Texture2D>( dat.Path, LoadTexture, dat );
                    }
                }
            }
        }

        /// <summary>
        /// Callback state pairing a texture path with the material that should receive the loaded
        /// texture.
        /// </summary>
        public struct LoadTextureData
        {
            public string Path;
            public RenderingMaterial Material;
        }

        /// <summary>
        /// Unboxes the state and assigns the loaded object as the material's diffuse texture; an
        /// object that is not a Texture2D makes the cast throw InvalidCastException.
        /// </summary>
        static void LoadTexture( object ob, object ourState )
        {
            ( (LoadTextureData)ourState ).Material.DiffuseTexture = (Texture2D)ob;
        }

        /// <summary>
        /// Updates the nucleus model mesh with data related
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="data"></param>
        public static void UpdateNucleusModelMesh( NucleusModelMesh mesh, Effect effect )
        {
            // As in the other overload, a mesh that already has a material is left untouched.
            if ( mesh.Material == null )
            {
                mesh.Material = new RenderingMaterial( mesh );
                // A null effect leaves both the mesh and its material without an effect; otherwise
                // both refer to the same given instance, which is not cloned.
                if ( effect == null )
                {
                    mesh.Effect = null;
                    mesh.Material.Effect = null;
                }
                else
                {
                    mesh.Effect = effect;
                    mesh.Material.Effect = mesh.Effect;
                }
            }
        }

        /// <summary>
        /// Get an iris model from an actor, keeping the effects its model parts were loaded with
        /// </summary>
        /// <param name="actor"></param>
        /// <returns></returns>
        public static NucleusModel GetNucleusModel( IActor actor )
        {
            // Passing a null effect makes meshes built from an XNA Model keep each part's own
            // effect.
            return GetNucleusModel( actor, null );
        }

        /// <summary>
        /// Get an iris model from an actor
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="effect"></param>
        /// <returns></returns>
        public static NucleusModel GetNucleusModel( IActor actor, Effect effect )
        {
            // Cache hit: the stored model is returned even if a different effect is passed this
            // time.
            if ( actor.NucleusModel != null )
            {
                return actor.NucleusModel;
            }
            else if ( actor.Model is NucleusModel )
            {
                // The actor's NucleusModel itself is cached and returned, not a copy, so the setup
                // below changes the actor's own meshes.
                NucleusModel model = (NucleusModel)actor.Model;
                actor.NucleusModel = model;
                for ( int i = 0; i < model.Meshes.Length; i++ )
                {
                    NucleusModelMesh mesh = model.Meshes[i];
                    // Null entries are skipped, and meshes that already have a material keep it;
                    // the given effect is shared, not cloned, unlike the Model path below.
                    if ( mesh != null && mesh.Material == null )
                    {
                        mesh.Material = new RenderingMaterial( mesh );
                        if ( effect == null )
                        {
                            mesh.Effect = null;
                            mesh.Material.Effect = null;
                        }
                        else
                        {
                            mesh.Effect = effect;
                            mesh.Material.Effect = mesh.Effect;
                        }
                    }
                }
                return model;
            }
            else
            {
                // Any other model type, or an NModel whose Model is null, returns null and caches
                // nothing, so the next call tries again.
                Model ourModel = null;
                BoundingSphere? customBounds = null;
                if ( actor.Model is Model )
                {
                    ourModel = actor.Model as Model;
                }
                else if ( actor.Model is NModel )
                {
                    NModel mod = (NModel)actor.Model;
                    ourModel = mod.Model;
                }

                if ( ourModel == null )
                {
                    return null;
                }

                NucleusModel nm = new NucleusModel();

                // For an NModel the skinning data and optional custom bounds are carried over to
                // the new model.
                if ( actor.Model is NModel )
                {
                    NModel mod = (NModel)actor.Model;
                    nm.Skinned = mod.Skinned;
                    nm.SkinnedBones = mod.SkinnedBones;
                    nm.BindPose = mod.BindPose;
                    nm.AnimationClips = mod.AnimationClips;
                    customBounds = mod.CustomBounds;
                    ourModel = mod.Model;
                }

                // Each mesh part becomes its own NucleusModelMesh, so the array is sized by the
                // part total; for example two meshes with 3 and 1 parts give 4 entries.
                int Count = 0;
                for ( int i = 0; i < ourModel.Meshes.Count; i++ )
                {
                    ModelMesh mesh = ourModel.Meshes[i];
                    Count += mesh.MeshParts.Count;
                }

                nm.Meshes = new NucleusModelMesh[Count];

                // Entries are filled mesh by mesh and part by part, so all parts of mesh i come
                // before those of mesh i + 1.
                int currentMesh = 0;

                for ( int i = 0; i < ourModel.Meshes.Count; i++ )
                {
                    ModelMesh mesh = ourModel.Meshes[i];

                    for ( int j = 0; j < mesh.MeshParts.Count; j++ )
                    {
                        ModelMeshPart part = mesh.MeshParts[j];
                        // Each part is bound to its mesh's parent bone, so parts of one ModelMesh
                        // share the same bone.
                        NucleusModelMesh nM = new NucleusModelMesh( ourModel, mesh.ParentBone.Index );
                        nM.Material = new RenderingMaterial( nM );
                        // Without custom bounds the sphere is the mesh's sphere transformed by
                        // nM.World, while the box encloses the mesh's sphere as stored.
                        if ( customBounds.HasValue == false )
                        {
                            nM.BoundingSphere = mesh.BoundingSphere.Transform( nM.World );
                            nM.BoundingBox = BoundingBox.CreateFromSphere( mesh.BoundingSphere );
                        }
                        else
                        {
                            // With custom bounds every part gets the same sphere, and the box
                            // encloses that sphere.
                            nM.BoundingSphere = customBounds.Value;
                            nM.BoundingBox = BoundingBox.CreateFromSphere( nM.BoundingSphere );
                        }
                        nM.BoneParentIndex = mesh.ParentBone.Index;
                        // With no effect given, each part keeps its own effect and UpdateEffect
                        // starts false; it becomes true below if that effect is not disposed.
                        if ( effect == null )
                        {
                            nM.Effect = part.Effect;
                            nM.Material.Effect = nM.Effect;
                            nM.Material.UpdateEffect = false;
                        }
                        else
                        {
                            // The given effect is cloned per part so that parameters set on one
                            // mesh do not change another.
                            nM.Effect = effect.Clone();
                            nM.Material.Effect = nM.Effect;
                        }

                        // Material values are copied from the part's original effect whenever it
                        // is not disposed, whichever effect the mesh now uses. BasicEffect
                        // supplies its TextureEnabled flag; SkinnedEffect has none, so a non-null
                        // texture counts as enabled. Other effect types copy nothing but still set
                        // UpdateEffect.
                        if ( part.Effect.IsDisposed == false )
                        {
                            if ( part.Effect is BasicEffect )
                            {
                                BasicEffect effectModel = (BasicEffect)part.Effect;
                                nM.Material.DiffuseColor = effectModel.DiffuseColor;
                                nM.Material.DiffuseTexture = effectModel.Texture;
                                nM.Material.DiffuseTextureEnabled = effectModel.TextureEnabled;
                                nM.Material.EmissiveColor = effectModel.EmissiveColor;
                                nM.Material.SpecularColor = effectModel.SpecularColor;
                            }
                            else if ( part.Effect is SkinnedEffect )
                            {
                                SkinnedEffect effectModel = (SkinnedEffect)part.Effect;
                                nM.Material.DiffuseColor = effectModel.DiffuseColor;
                                nM.Material.DiffuseTexture = effectModel.Texture;
                                nM.Material.DiffuseTextureEnabled = effectModel.Texture != null;
                                nM.Material.EmissiveColor = effectModel.EmissiveColor;
                                nM.Material.SpecularColor = effectModel.SpecularColor;
                            }
                            nM.Material.UpdateEffect = true;
                        }
                        // Buffers are shared by reference with the XNA part, and the ranges select
                        // the part's slice of them.
                        nM.IndexBuffer = part.IndexBuffer;
                        nM.NumVertices = part.NumVertices;
                        nM.PrimitiveCount = part.PrimitiveCount;
                        nM.StartIndex = part.StartIndex;
                        nM.VertexBuffer = part.VertexBuffer;
                        nM.VertexOffset = part.VertexOffset;

                        nm.Meshes[currentMesh] = nM;
                        currentMesh++;
                    }
                }
                // Caching the result means the flattening and effect cloning happen once per
                // actor.
                actor.NucleusModel = nm;
                return nm;
            }
        }

        /// <summary>
        /// Get an iris model from an actor
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="effect"></param>
        /// <returns></returns>
        public static NucleusModel GetNucleusModel( IActor actor, Effect effect, NucleusModelData data )
        {
            // Cache hit: the stored model is returned and data is not read.
            if ( actor.NucleusModel != null )
            {
                return actor.NucleusModel;
            }
            else if ( actor.Model is NucleusModel )
            {
                NucleusModel model = (NucleusModel)actor.Model;
                actor.NucleusModel = model;
                for ( int i = 0; i < model.Meshes.Length; i++ )
                {
                    NucleusModelMesh mesh = model.Meshes[i];
                    if ( mesh != null )
                    {
                        // MeshData is indexed by the same position as model.Meshes, so it needs an
                        // entry for every index that holds a mesh.
                        NucleusModelMeshData meshData = data.MeshData[i];
                        UpdateNucleusModelMesh( model, mesh, meshData, effect );
                    }
                }
                return model;
            }
            else
            {
                //Setup a new instance of nucleus model
                NucleusModel nm = new NucleusModel();

                // Unlike the two-argument overload, this path ignores NModel custom bounds and
                // stores each mesh's sphere without transforming it.
                Model ourModel = null;
                if ( actor.Model is Model )
                {
                    ourModel = actor.Model as Model;
                }
                else if ( actor.Model is NModel )
                {
                    NModel mod = (NModel)actor.Model;
                    ourModel = mod.Model;
                    nm.Skinned = mod.Skinned;
                    nm.SkinnedBones = mod.SkinnedBones;
                    nm.BindPose = mod.BindPose;
                    nm.AnimationClips = mod.AnimationClips;
                }

                if ( ourModel == null )
                {
                    return null;
                }

                int Count = 0;
                for ( int i = 0; i < ourModel.Meshes.Count; i++ )
                {
                    ModelMesh mesh = ourModel.Meshes[i];
                    Count += mesh.MeshParts.Count;
                }

                nm.Meshes = new NucleusModelMesh[Count];

                int currentMesh = 0;

                for ( int i = 0; i < ourModel.Meshes.Count; i++ )
                {
                    ModelMesh mesh = ourModel.Meshes[i];

                    for ( int j = 0; j < mesh.MeshParts.Count; j++ )
                    {
                        ModelMeshPart part = mesh.MeshParts[j];
                        NucleusModelMesh nM = new NucleusModelMesh( ourModel, mesh.ParentBone.Index );
                        nM.Material = new RenderingMaterial( nM );
                        nM.BoundingSphere = mesh.BoundingSphere;
                        nM.BoundingBox = BoundingBox.CreateFromSphere( mesh.BoundingSphere );
                        nM.BoneParentIndex = mesh.ParentBone.Index;
                        // With no effect given, the part's effect is reused and the material gets
                        // no colors or texture copied; they are copied only when a cloned custom
                        // effect replaces the part's effect.
                        if ( effect == null )
                        {
                            nM.Effect = part.Effect;
                            nM.Material.Effect = nM.Effect;
                        }
                        else
                        {
                            nM.Effect = effect.Clone();
                            nM.Material.Effect = nM.Effect;
                            if ( part.Effect.IsDisposed == false )
                            {
                                if ( part.Effect is BasicEffect )
                                {
                                    BasicEffect effectModel = (BasicEffect)part.Effect;
                                    nM.Material.DiffuseColor = effectModel.DiffuseColor;
                                    nM.Material.DiffuseTexture = effectModel.Texture;
                                    nM.Material.DiffuseTextureEnabled = effectModel.TextureEnabled;
                                    nM.Material.EmissiveColor = effectModel.EmissiveColor;
                                    nM.Material.SpecularColor = effectModel.SpecularColor;
                                }
                                else if ( part.Effect is SkinnedEffect )
                                {
                                    SkinnedEffect effectModel = (SkinnedEffect)part.Effect;
                                    nM.Material.DiffuseColor = effectModel.DiffuseColor;
                                    nM.Material.DiffuseTexture = effectModel.Texture;
                                    nM.Material.DiffuseTextureEnabled = effectModel.Texture != null;
                                    nM.Material.EmissiveColor = effectModel.EmissiveColor;
                                    nM.Material.SpecularColor = effectModel.SpecularColor;
                                }
                            }
                        }
                        nM.IndexBuffer = part.IndexBuffer;
                        nM.NumVertices = part.NumVertices;
                        nM.PrimitiveCount = part.PrimitiveCount;
                        nM.StartIndex = part.StartIndex;
                        nM.VertexBuffer = part.VertexBuffer;
                        nM.VertexOffset = part.VertexOffset;

                        nm.Meshes[currentMesh] = nM;
                        currentMesh++;
                    }
                }
                // The flattened model is cached on the actor so later calls return it.
                actor.NucleusModel = nm;
                return nm;
            }
        }
    }
}
