/*
 * Contract for the manager that keeps the submitted lights and actors. Actors are reached by index
 * through ActorsCount and GetActor. DrawAllActors overloads mirror the DrawActor overloads of
 * IIrisRenderManager, taking either a camera or explicit camera vectors and a frustum, with a
 * light, effect or custom material; the last overload takes only a camera.
 */
using System.Collections.Generic;



using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Manager for non shadow casting elements.
    /// </summary>
    public interface IObjectManager : IIrisManager
    {
        List<ILight> Lights { get; set; }

        /// <summary>
        /// Redeclares the Reset inherited from IIrisManager; one public Reset in an implementing
        /// class satisfies both.
        /// </summary>
        void Reset();

        int ActorsCount { get; }

        IActor GetActor(int index);

        /// <summary>
        /// If all shadowCasters are already in the cache
        /// </summary>
        bool ShadowCached { get; set; }

        /// <summary>
        /// Lights and actors are added and removed in matching Submit and Remove pairs.
        /// </summary>
        void SubmitLight(ILight light);
        void RemoveLight(ILight light);

        void SubmitActor(IActor actor);
        void RemoveActor(IActor actor);

        void DrawAllActors(ICamera3D camera, ILight light);
        void DrawAllActors(ICamera3D camera, ILight light, bool cull);
        void DrawAllActors(ICamera3D camera, Effect effect, bool cull);
        void DrawAllActors(ICamera3D camera, RenderingMaterial customMat, bool cull);
        void DrawAllActors(ref Vector3 CamPosition, ref Vector3 CamTarget, ILight light, BoundingFrustum frustum);
        void DrawAllActors(ref Vector3 CamPosition, ref Vector3 CamTarget, BoundingFrustum frustum, Effect effect);
        void DrawAllActors(ICamera3D camera);
    }
}
