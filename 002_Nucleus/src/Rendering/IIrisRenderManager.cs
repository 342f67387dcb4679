/*
 * Extends IRenderManager3D with a full rendering pipeline. It exposes sub-managers for
 * lightmapping, object lists, render targets, shadows, culling, post-processing and on-demand
 * loading, plus the ambient light, the environment and a wireframe rasterizer state. Actors are
 * drawn through DrawActor overloads that take either a camera object or an explicit camera
 * position, target and frustum, with lighting chosen by a light, an effect or a RenderingMaterial.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Nucleus.Rendering;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Default manager for 3D rendering using Nucleus world resources.
    /// Handles culling, object drawing, shadows, post processing.
    /// Meant to be used instead of regular DrawActor calls in the GraphicDevice.
    /// </summary>
    public interface IIrisRenderManager : IRenderManager3D
    {
        RenderingType RenderingType { get; }
        /// <summary>
        /// Builds rendering data for an actor; the second overload takes the NucleusModelData to
        /// build it from.
        /// </summary>
        void MakeActorData(IActor actor);
        void MakeActorData(IActor actor, NucleusModelData data);
        void ApplyEffect(NucleusModel model, NucleusModelMesh mesh);

        RasterizerState WireframeState { get; }

        AmbientLight AmbientLight { get; }

        ILightMappingManager LightMappingManager { get; }
        IObjectManager ObjectManager { get; }
        IRenderTargetManager RenderTargetManager { get; }
        IShadowManager ShadowManager { get; }
        ICuller CullingManager { get; }
        IPostProcessorManager PostProcessorManager { get; }

        OnDemandManager OnDemandManager { get; }

        RenderingEnvironment Environment { get; }

        event SetVoid SetScreenTarget;

        /// <summary>
        /// Draw statistics counting meshes drawn, meshes not yet loaded, meshes looped over and
        /// triangles drawn.
        /// </summary>
        int MeshesDrawn { get; }
        int MeshesNotLoaded { get; }
        int MeshesLooped { get; }
        int TrianglesDrawn{ get; }

        void UpdateSemanticEffect(SemanticEffect semantic, ICamera3D camera, Matrix? world);
        /// <summary>
        /// Sets an effect's parameters for one actor from the camera, light, optional world matrix
        /// and material, returning a boolean result.
        /// </summary>
        bool SetParameters(IActor actor, Effect effect, ICamera3D camera, ILight light, Matrix? world, RenderingMaterial mat, bool updatingMaterial);

        void DrawActor(IActor actor, ICamera3D camera, ILight light);
        /// <summary>
        /// Same as the three-argument overload, with cull added as an explicit flag.
        /// </summary>
        void DrawActor(IActor actor, ICamera3D camera, ILight light, bool cull);
        void DrawActor(IActor actor, ICamera3D camera, Effect effect, bool cull);
        void DrawActor(IActor actor, ICamera3D camera, RenderingMaterial mat, bool cull);
        /// <summary>
        /// Overloads taking camera position and target by ref plus a frustum, for drawing without a
        /// camera object.
        /// </summary>
        void DrawActor(IActor actor, ref Vector3 CamPosition, ref Vector3 CamTarget, ILight light, BoundingFrustum frustum);
        void DrawActor(IActor actor, ref Vector3 CamPosition, ref Vector3 CamTarget, BoundingFrustum frustum, Effect effect);
    }
}
