/*
 * Holds the scene's lights and actors in two lists and hands each drawing request to the render
 * manager given in the constructor, one DrawActor call per actor. The overloads differ only in
 * what they pass along: a camera, a light, an effect, a material, explicit position, target and
 * frustum, or a culling flag. The camera-only overload is the lit pass: it loops over lights,
 * optionally recomputes shadows for each, and draws every actor once per light the culling manager
 * accepts.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    public class ObjectManager: IObjectManager
    {
        public List<ILight> Lights { get; set; }
        public List<IActor> Actors;
        IIrisRenderManager RenderManager;
        /// <summary>
        /// False by default, so ShadowCached starts as true and the lit pass skips per-light shadow
        /// computation.
        /// </summary>
        protected bool shadowPerLight;

        /// <summary>
        /// ShadowCached is the inverse of shadowPerLight; setting it to false turns on per-light
        /// shadow computation in DrawAllActors(camera).
        /// </summary>
        public bool ShadowCached { get { return !shadowPerLight; } set { shadowPerLight = !value; } }

        public ObjectManager(IIrisRenderManager render)
        {
            RenderManager = render;
            Lights = new List<ILight>();
            Actors = new List<IActor>();
        }

        public void SubmitActor(IActor actor)
        {
            // Duplicates are not checked, so an actor added twice is drawn twice; RemoveActor
            // removes only the first occurrence.
            Actors.Add(actor);
        }

        public void RemoveActor(IActor actor)
        {
            Actors.Remove(actor);
        }

        public void SubmitLight(ILight light)
        {
            Lights.Add(light);
        }

        public void RemoveLight(ILight light)
        {
            Lights.Remove(light);
        }

        public void Reset()
        {
            Lights.Clear();
            // Setting Capacity to zero after Clear releases the backing arrays instead of keeping
            // them for reuse.
            Lights.Capacity = 0;
            Actors.Clear();
            Actors.Capacity = 0;
        }

        public void ApplyOptions(RenderingOptions options)
        {
 
        }

        public void DrawAllActors(ref Microsoft.Xna.Framework.Vector3 camPosition, ref Microsoft.Xna.Framework.Vector3 camTarget,ILight light, Microsoft.Xna.Framework.BoundingFrustum frustum)
        {
            for (int i = 0; i < Actors.Count; i++)
            {
                IActor actor = Actors[i];
                RenderManager.DrawActor(actor, ref camPosition, ref camTarget, light, frustum);
            }
        }

        public void DrawAllActors(ICamera3D camera, ILight light)
        {
            for (int i = 0; i < Actors.Count; i++)
            {
                IActor actor = Actors[i];
                RenderManager.DrawActor(actor, camera, light);
            }
        }

        public void DrawAllActors(ICamera3D camera, ILight light, bool cull)
        {
            for (int i = 0; i < Actors.Count; i++)
            {
                IActor actor = Actors[i];
                RenderManager.DrawActor(actor, camera, light, cull);
            }
        }

        public void DrawAllActors(ICamera3D camera, Effect effect, bool cull)
        {
            for (int i = 0; i < Actors.Count; i++)
            {
                IActor actor = Actors[i];
                RenderManager.DrawActor(actor, camera, effect, cull);
            }
        }

        public void DrawAllActors(ICamera3D camera, RenderingMaterial customMat, bool cull)
        {
            for (int i = 0; i < Actors.Count; i++)
            {
                IActor actor = Actors[i];
                RenderManager.DrawActor(actor, camera, customMat, cull);
            }
        }

        public void DrawAllActors(ref Microsoft.Xna.Framework.Vector3 CamPosition, ref Microsoft.Xna.Framework.Vector3 CamTarget, Microsoft.Xna.Framework.BoundingFrustum frustum, Microsoft.Xna.Framework.Graphics.Effect effect)
        {
            for (int i = 0; i < Actors.Count; i++)
            {
                IActor actor = Actors[i];
                RenderManager.DrawActor(actor, ref CamPosition, ref CamTarget, frustum, effect);
            }
        }

        public void DrawAllActors(ICamera3D camera)
        {
            IRenderTargetManager rtm=RenderManager.RenderTargetManager;
            for (int i = 0; i < Lights.Count; i++)
            {
                ILight light = Lights[i];
                // Shadows are computed before the culling check, so a light that is then skipped
                // still pays for its shadow pass.
                if (shadowPerLight)
                {
                    RenderManager.ShadowManager.ComputeShadows(light, camera);
                }
                if (RenderManager.CullingManager.ShouldDraw(camera, light))
                {
                    
                    // With three lights that pass culling and ten actors, DrawActor runs thirty
                    // times.
                    for (int j = 0; j < Actors.Count; j++)
                    {
                        IActor actor = Actors[j];
                        RenderManager.DrawActor(actor, camera, light);
                    }
                }
            }
        }

        #region IIrisManager Members

        public int ActorsCount
        {
            get { return Actors.Count; }
        }

        public IActor GetActor(int index)
        {
            // Indexes the list directly; an out-of-range index throws ArgumentOutOfRangeException.
            return Actors[index];
        }

        #endregion
    }
}
