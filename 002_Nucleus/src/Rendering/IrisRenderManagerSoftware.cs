/*
 * Renders 3D actors on the CPU: triangles are rasterized into a 400x240 SoftwareGraphicsDevice,
 * and the finished frame is uploaded to a Texture2D and stretched over the real viewport with a
 * SpriteBatch. Each frame, EndDraw loads the 3D camera into DefaultEffect, clears the software
 * device, asks ObjectManager to draw every actor and then presents the result. DrawActor breaks a
 * NucleusModelData into indexed triangles and hands each one to the device. Visibility changes and
 * lights are forwarded to ObjectManager, while ApplyOptions and Reset fan out to the managers kept
 * in AllManagers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections;
namespace Nucleus.Rendering
{
    public class IrisRenderManagerSoftware : IIrisRenderManager, IRenderManager3D, IEngineManager
    {
        public RenderingType RenderingType
        {
            get
            {
                return RenderingType.Software;
            }
        }

        /// <summary>
        /// Backing delegate for SetScreenTarget, changed only through the lock-free accessors
        /// below.
        /// </summary>
        private SetVoid setScreenTarget;
        public AmbientLight AmbientLight { get; protected set; }
        public ILightMappingManager LightMappingManager { get; protected set; }
        public IObjectManager ObjectManager { get; protected set; }
        public IRenderTargetManager RenderTargetManager { get; protected set; }
        public IShadowManager ShadowManager { get; protected set; }
        public ICuller CullingManager { get; protected set; }
        public IPostProcessorManager PostProcessorManager { get; protected set; }
        public RenderAction RenderAction { get; protected set; }
        public ShapeDrawer ShapeDrawer { get; protected set; }
        public PickingManager_Color PickingManager { get; set; }
        public OnDemandManager OnDemandManager { get; set; }
        public RenderingEnvironment Environment { get; set; }
        public int MeshesDrawn { get; protected set; }
        public int MeshesNotLoaded { get; protected set; }
        public int MeshesLooped { get; protected set; }
        public int TrianglesDrawn { get; protected set; }
        public bool RenderToTarget { get; set; }

        /// <summary>
        /// Managers that ApplyOptions and Reset loop over; the constructor adds ObjectManager and
        /// then CullingManager.
        /// </summary>
        protected List<IIrisManager> AllManagers;
        protected RenderingOptions CurrentOptions;

        public BasicCPUEffect DefaultEffect;
        public SoftwareGraphicsDevice GraphicsDevice;
        protected SpriteBatch SpriteBatch;
        protected Texture2D Texture;
        /// <summary>
        /// Notify for a new render target
        /// </summary>

        public event SetVoid SetScreenTarget
        {
            // Lock-free subscribe: read the current delegate, build the combined one, and let
            // CompareExchange install it only if the field still holds what was read; if another
            // thread changed it in between, the loop retries, so no concurrent subscription is
            // lost.
            add
            {
                SetVoid sv, csv;
                do
                {
                    sv = this.setScreenTarget;
                    csv = (SetVoid)Delegate.Combine(sv, value);
                } while (System.Threading.Interlocked.CompareExchange<SetVoid>(ref this.setScreenTarget, csv, sv) != sv);
            }
            // Same retry loop for unsubscribing; Delegate.Remove yields null once the last handler
            // is gone, which leaves the field empty.
            remove
            {
                SetVoid sv, csv;
                do
                {
                    sv = this.setScreenTarget;
                    csv = (SetVoid)Delegate.Remove(sv, value);
                } while (System.Threading.Interlocked.CompareExchange<SetVoid>(ref this.setScreenTarget, csv, sv) != sv);
            }
        }
        public RasterizerState WireframeState
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Order matters: the software device must exist before Texture, which takes its size from
        /// that device's viewport, and AllManagers must exist before AddManager is called.
        /// </summary>
        public IrisRenderManagerSoftware()
        {

            SpriteBatch = new SpriteBatch(Core.Instance.GraphicsDevice);
            this.AmbientLight = new AmbientLight();
            // Fixed software resolution; every frame is rasterized at 400x240 and only scaled to
            // the window size when EndDraw draws Texture over the viewport bounds.
            GraphicsDevice  = new SoftwareGraphicsDevice(400,240);
            Texture = new Texture2D(Core.Instance.GraphicsDevice, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            DefaultEffect = new BasicCPUEffect();
            AllManagers = new List<IIrisManager>();
            ObjectManager = new ObjectManager(this); AddManager(ObjectManager);
            CullingManager = new DefaultCullingManager(this); AddManager(CullingManager);
            RenderAction = new RenderAction();
            PickingManager = new PickingManager_Color(this);
            SpriteBatch = new SpriteBatch(Core.Instance.GraphicsDevice);
            ShapeDrawer = new ShapeDrawer();
        }


        private void AddManager(IIrisManager manager)
        {
            AllManagers.Add(manager);
        }
   
        public void MakeActorData(IActor actor)
        {
        }
        public void MakeActorData(IActor actor, NucleusModelData data)
        {

        }


        public bool SetParameters(IActor actor, Microsoft.Xna.Framework.Graphics.Effect effect, ICamera3D camera, ILight light, Microsoft.Xna.Framework.Matrix? world, RenderingMaterial mat, bool updatingMaterial)
        {
            return true;
        }

        /// <summary>
        /// Options are stored and passed to each registered manager in list order.
        /// </summary>
        public void ApplyOptions(RenderingOptions options)
        {
            CurrentOptions = options;
            for (int i = 0; i < AllManagers.Count; i++) AllManagers[i].ApplyOptions(options);

        }

        #region IIrisRenderManager

        /// <summary>
        /// Submits the actor only on a change into Visible; every other pair removes it, so Visible
        /// to Visible also calls RemoveActor, as does any change out of Visible.
        /// </summary>
        public void SwitchStatus(IActor actor, ActorVisibility lastState, ActorVisibility current)
        {
            if (current == ActorVisibility.Visible && lastState != ActorVisibility.Visible)
            {
                this.ObjectManager.SubmitActor(actor);
            }
            else
            {
                this.ObjectManager.RemoveActor(actor);
            }
        }



        /// <summary>
        /// Without a 3D camera the method returns before clearing, so nothing is drawn that frame.
        /// </summary>
        public void EndDraw()
        {
            var camera = Core.Instance.CameraManager.Camera3D;
            if (camera == null) return;
            
            DefaultEffect.View = camera.View;
            DefaultEffect.Projection = camera.Projection;
            DefaultEffect.CameraPosition = camera.Position;
            GraphicsDevice.Clear(Color.Black);
            this.ObjectManager.DrawAllActors(camera);
            // Runs after DrawAllActors so the upload carries the frame just rasterized rather than
            // the cleared buffer.
            Texture.SetData(GraphicsDevice.Backbuffer.Data);
            var viewport = Core.Instance.GraphicsDevice.Viewport;
            
            // Opaque blending replaces whatever is underneath and point clamping keeps each
            // low-resolution pixel a hard block: a 400x240 frame on an 800x480 viewport shows each
            // software pixel as a 2x2 square.
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, null, null);
            SpriteBatch.Draw(Texture, viewport.Bounds, Color.White);
            SpriteBatch.End();

            // Shapes are drawn after the stretched frame, so they are issued on top of it.
            ShapeDrawer.DrawEverything(camera);
        }
        /// <summary>
        /// Only actors whose Tag is NucleusModelData are drawn; other tags are ignored. For each
        /// mesh, the position, normal and texture-coordinate arrays are picked out by element
        /// usage, and a later element with the same usage replaces an earlier one.
        /// </summary>
        public void DrawActor(IActor actor, ICamera3D camera, ILight light)
        {
            
            if (actor.Tag is NucleusModelData)
            {
                var data = (NucleusModelData)actor.Tag;
                for (int i = 0; i < data.MeshData.Count; i++)
                {
                    var meshData = data.MeshData[i];
                    
                    IList vertices = null;
                    IList normals = null;
                    IList coordinates = null;
                    for(int j = 0;j<meshData.Elements.Count;j++)
                    {
                        var element = meshData.Elements[j];
                        if (element.Usage == VertexElementUsage.Position)
                            vertices = element.Array;
                        else if (element.Usage == VertexElementUsage.Normal)
                            normals = element.Array;
                        else if (element.Usage == VertexElementUsage.TextureCoordinate)
                            coordinates = element.Array;
                    }
                    // Stopping at Length - 2 keeps j + 2 inside the index array; with 7 indices j
                    // takes 0 and 3, drawing two triangles, and the seventh index is left out.
                    for(int j = 0; j < meshData.Indices.Indices.Length - 2; j+=3)
                    {
                        int i0 = meshData.Indices.Indices[j];
                        int i1 = meshData.Indices.Indices[j + 1];
                        int i2 = meshData.Indices.Indices[j + 2];
                        var v0 = (Vector3)vertices[i0];
                        var v1 = (Vector3)vertices[i1];
                        var v2 = (Vector3)vertices[i2];
                        // One normal per triangle, taken from its first vertex.
                        var norm = (Vector3)normals[i0];
                        var c0 = (Vector2)coordinates[i0];
                        var c1 = (Vector2)coordinates[i1];
                        var c2 = (Vector2)coordinates[i2];
                        // The default effect is applied only when the device has no current
                        // effect, so an effect already set stays in use.
                        if (GraphicsDevice.CurrentEffect == null) GraphicsDevice.ApplyEffect(this.DefaultEffect);
                        GraphicsDevice.DrawTriangle(v0, v1, v2, c0, c1, c2, norm, camera.Position);
                    }
                }
            }
        }
        public void DrawActor(IActor actor, ICamera3D camera, ILight light, bool cull)
        {

        }

        public void DrawActor(IActor actor, ICamera3D camera, Effect effect, bool cull)
        {

        }

        public void DrawActor(IActor actor, ICamera3D camera, RenderingMaterial mat, bool cull)
        {

        }

        public void DrawActor(IActor actor, ref Vector3 CamPosition, ref Vector3 CamTarget, ILight light, BoundingFrustum frustum)
        {

        }
        public void DrawActor(IActor actor, ref Vector3 CamPosition, ref Vector3 CamTarget, BoundingFrustum frustum, Effect effect)
        {

        }

        public void StartDraw()
        {

        }

        public void StartDraw(IControl control)
        {

        }

        public void EndDraw(IControl control)
        {

        }


        /// <summary>
        /// Objects that are not ILight are ignored without error.
        /// </summary>
        public void SubmitLight(object light)
        {
            if (light is ILight)
                this.ObjectManager.SubmitLight((ILight)light);
        }
        public void RemoveLight(object light)
        {
            if (light is ILight)
                this.ObjectManager.RemoveLight((ILight)light);
        }
        public void Reset()
        {
            RenderAction.Reset();
            PickingManager.Reset();
            for (int i = 0; i < AllManagers.Count; i++) AllManagers[i].Reset();
            ShapeDrawer.Reset();

        }

        #endregion

        #region IRenderManager3D

        public void ApplyEffect(NucleusModel model, NucleusModelMesh mesh)
        {

        }

        /// <summary>
        /// Sets the camera's view and projection, and world when given, on the semantic's effect.
        /// </summary>
        public void UpdateSemanticEffect(SemanticEffect semantic, ICamera3D camera, Matrix? world)
        {
            // Copied into locals because UpdateData takes view and projection by ref and a
            // property value cannot be passed by ref; world may be null.
            Matrix view = camera.View;
            Matrix projection = camera.Projection;
            semantic.UpdateData(world, ref view, ref projection);
        }
        #endregion

        #region IIrisRenderManager
        public void RemoveActor(IActor actor)
        {

        }
        #endregion

        #region IEngineManager
        /// <summary>
        /// Releases the sprite batch, the upload texture and the software buffers.
        /// </summary>
        public void Dispose()
        {
            SpriteBatch.Dispose();
            Texture.Dispose();
            GraphicsDevice.Backbuffer.Dispose();
            GraphicsDevice.DepthBuffer.Dispose();
        }
        #endregion
    }
}
