using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;

namespace Nucleus
{
    /// <summary>
    /// The default rendering manager implementation with support for rendering 3D actors,
    /// shape drawer and sprites.
    /// Will use BasicEffect for rendering static models, and SkinnedEffect for
    /// rendering skinned ones.
    /// </summary>
    public class IrisRenderManagerBasic : IIrisRenderManager, IRenderManager3D, IEngineManager
    {
        /// <summary>
        /// Delegate instance as the callback for the screen target event
        /// </summary>
        private SetVoid setScreenTargetCallback;

        /// <summary>
        /// The rendering options currently applied
        /// </summary>
        private RenderingOptions Options;

        /// <summary>
        /// The RenderingType of this implementation
        /// </summary>
        public RenderingType RenderingType
        {
            get { return Nucleus.RenderingType.Basic; }
        }

        /// <summary>
        /// The RenderAction for batched SpriteBatch draw actions
        /// </summary>
        public RenderAction RenderAction
        {
            get;
            set;
        }

        /// <summary>
        /// Shape drawer for drawing geometrical shapes
        /// </summary>
        public ShapeDrawer ShapeDrawer
        {
            get;
            set;
        }

        /// <summary>
        /// The graphics device the engine is utilizing
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get;
            set;
        }
        

        /// <summary>
        /// The light mapping manager
        /// </summary>
        public ILightMappingManager LightMappingManager { get; protected set; }

        /// <summary>
        /// The object manager used to manage the states of all Actors
        /// </summary>
        public IObjectManager ObjectManager
        {
            get;
            set;
        }

        /// <summary>
        /// The manager used for model mouse picking
        /// depending on collision tag's color
        /// </summary>
        public PickingManager_Color PickingManager
        {
            get;
            set;
        }

        /// <summary>
        /// The RenderTargetManager used to create and manage the scene render targets
        /// </summary>
        public IRenderTargetManager RenderTargetManager
        {
            get;
            protected set;
        }

        /// <summary>
        /// The manager used for shadows
        /// </summary>
        public IShadowManager ShadowManager
        {
            get;
            protected set;
        }

        /// <summary>
        /// The manager for post processors. In this basic rendering manager it is null,
        /// and post processing is not supported.
        /// </summary>
        public IPostProcessorManager PostProcessorManager
        {
            get;
            protected set;
        }

        /// <summary>
        /// The manager used to perform all graphics culling tasks
        /// </summary>
        public ICuller CullingManager
        {
            get;
            protected set;
        }



        /// <summary>
        /// The number of meshes drawn in the current frame.
        /// If the camera's view only covers part of the model, then
        /// only visible meshes are counted.
        /// </summary>
        public int MeshesDrawn { get; protected set; }

        /// <summary>
        /// Event that occurs when the screen target is set
        /// </summary>
        public event SetVoid SetScreenTarget
        {
            add { this.setScreenTargetCallback += value; }
            remove { this.setScreenTargetCallback -= value; }
        }

        protected int modelsNotLoadded;
        protected int meshesNotLoaded;
        protected int trianglesDrawn;

        /// <summary>
        /// The number of models that were not drawn because their NucleusModel was
        /// not present and had to be loaded in the background
        /// </summary>
        public int ModelsNotLoaded
        {
            get { return modelsNotLoadded; }
        }

        /// <summary>
        /// The number of meshes that were not drawn because their NucleusModel was
        /// not present and had to be loaded in the background
        /// </summary>
        public int MeshesNotLoaded
        {
            get { return meshesNotLoaded; }
        }

        /// <summary>
        /// Total number of meshes that a camera looped through. This is by default always
        /// equal to the total number of meshes in the scene. Culling...etc won't change that.
        /// </summary>
        public int MeshesLooped { get; protected set; }

        /// <summary>
        /// The number of primitive shapes, not sprites, drawn in the scene
        /// </summary>
        public int TrianglesDrawn
        {
            get
            {
                return trianglesDrawn;
            }
        }

        /// <summary>
        /// The ambient lighting in the world
        /// </summary>
        public AmbientLight AmbientLight { get; protected set; }

        /// <summary>
        /// Loads actors' nucleus models asynchronously
        /// </summary>
        public OnDemandManager OnDemandManager { get; set; }

        /// <summary>
        /// The basic effect used to render all models in this manager
        /// </summary>
        protected BasicEffect Effect { get; set; }
        /// <summary>
        /// The rendering environment libraries
        /// </summary>
        public RenderingEnvironment Environment { get; set; }

        /// <summary>
        /// The raster state used for rendering wireframe.
        /// In this basic rendering manager, it is null,
        /// and wireframe rendering is not supported.
        /// </summary>
        public RasterizerState WireframeState
        {
            get
            {
                return null;
            }
        }


        /// <summary>
        /// Constructor instance. Sets up various properties and ensures rendering can take place.
        /// </summary>
        public IrisRenderManagerBasic()
        {
            this.GraphicsDevice = Core.Instance.GraphicsDevice;
            this.Effect = new BasicEffect(GraphicsDevice);
            this.Environment = new RenderingEnvironment();
            this.OnDemandManager = new OnDemandManager();

            this.AmbientLight = new AmbientLight();
            // Ambient light intensity 0.2 means 20% of full brightness before other lights are
            // added.
            AmbientLight.Intensity = 0.2f;

            this.CullingManager = new DefaultCullingManager(this);
            this.RenderTargetManager = new DefaultRenderTargetManager();
            this.LightMappingManager = new LightMappingManager(this);

            this.RenderAction = new RenderAction();

            this.ObjectManager = new ObjectManager(this);
            // RenderAction is created a second time here, which replaces the instance made above.
            this.RenderAction = new RenderAction();
            this.ShapeDrawer = new ShapeDrawer();

            // Options must be set before any mesh gets an effect, since ApplyEffect and
            // SetParameters read Options.EffectQuality.
            ApplyOptions(new RenderingOptions());
        }

        /// <summary>
        /// Call this method before doing any render call at the beginning of
        /// IDrawableObject.Draw
        /// </summary>
        public void StartDraw()
        {
            RenderAction.BeginDraw();

            modelsNotLoadded = 0;
            meshesNotLoaded = 0;
            MeshesDrawn = 0;
            MeshesLooped = 0;
            trianglesDrawn = 0;

            // The back buffer is cleared to the fog colour so that fully fogged geometry blends
            // into the background.
            GraphicsDevice.Clear(new Color(Environment.FogColor));


            // SpriteBatch may alter the sampler states, so they are
            // restored in the beginning of the draw call.
            for (int i = 0; i < 16; i++)
            {
                // Sixteen is the number of sampler slots the loop resets; each one is put back to
                // linear filtering with wrap addressing.
                GraphicsDevice.SamplerStates[i] = SamplerState.LinearWrap;
            }
        }

        /// <summary>
        /// Call this method before doing any render call before IControl.DrawGeometrics
        /// in an objects Draw method
        /// </summary>
        public void StartDraw(IControl control)
        {

        }

        /// <summary>
        /// Call this method after a specific pipe looping has ended.
        /// If the control passed in is an actor, the actor gets drawn.
        /// </summary>
        /// <param name="control">An IControl instance. If this is an IActor, it gets drawn,
        /// if not nothing happens</param>
        public void EndDraw(IControl control)
        {
            if (Core.Instance.CameraManager.Camera3D != null && control is IActor)
            {
                // Since models use a unique effect, we need to call the following function
                // for them to ensure no 2D drawn stuff render on top of the 3D stuff.
                GraphicsDevice.BlendState = BlendState.Opaque;
                // Opaque blend and default depth are set before drawing each actor; DrawNucleus
                // then replaces the blend state per mesh.
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;

                IActor actor = control as IActor;
                if (actor.Visiblity == ActorVisibility.Visible)
                {
                    ICamera3D cam = Core.Instance.CameraManager.Camera3D;
                    DrawActor(actor, cam, null);
                }
            }
        }

        /// <summary>
        /// Call this method after the final culling andrendering pipe has ended. It
        /// renders shapes and other elements.
        /// </summary>
        public void EndDraw()
        {
            ICamera3D cam = Core.Instance.CameraManager.Camera3D;
            if (cam != null)
            {
                ShapeDrawer.DrawEverything(cam);
            }

            // Shapes are drawn before RenderAction ends, so batched sprite actions are emitted
            // after the 3D shapes.
            RenderAction.EndDraw();
        }

        /// <summary>
        /// Event to hook up that gets called whenever an actor's render status
        /// changed
        /// </summary>
        public void SwitchStatus(IActor actor, ActorVisibility lastState, ActorVisibility current)
        {
        }



        /// <summary>
        /// Submit an actor to the manager. This is a method in
        /// <see cref="IrisRenderManagerVSM"/> for submitting actors to
        /// depth target for shadow mapping.
        /// </summary>
        /// <param name="actor">Actor to submit</param>
        protected void SubmitActor(IActor actor)
        {

        }

        /// <summary>
        /// Resetting the manager. This removes all shapes drawn
        /// from previous frame.
        /// </summary>
        public void Reset()
        {
            ShapeDrawer.Reset();
        }

        /// <summary>
        /// Submit a light to the render manager. This is a method in
        /// <see cref="IrisRenderManagerVSM"/> to let this manager
        /// know that a light has been submitted to the shadow mapping setup.
        /// </summary>
        /// <param name="light"></param>
        public void SubmitLight(object light)
        {

        }

        public void RemoveLight(object light)
        {

        }

        /// <summary>
        /// Updates a SemanticEffect with the camera's view and projection and the world transform
        /// </summary>
        /// <param name="semantic">The semantic effect to update</param>
        /// <param name="camera">Camera to use</param>
        /// <param name="world">World transform, or null to leave the effect's world as it is</param>
        public void UpdateSemanticEffect(SemanticEffect semantic, ICamera3D camera, Matrix? world)
        {
            Matrix view = camera.View;
            Matrix projection = camera.Projection;
            semantic.UpdateData(world, ref view, ref projection);
        }

        /// <summary>
        /// Set parameters to an effect
        /// </summary>
        /// <param name="actor">Actor in the effect</param>
        /// <param name="effect">Effect itself</param>
        /// <param name="Camera">Camera to use</param>
        /// <param name="light">Light to use</param>
        /// <param name="world">World transform</param>
        /// <param name="mat">Material</param>
        /// <param name="updatingMaterial">Whether to update material</param>
        /// <returns>False if not successful</returns>
        public bool SetParameters(
            IActor actor,
            Effect effect,
            ICamera3D Camera,
            ILight light,
            Matrix? world,
            RenderingMaterial mat,
            bool updatingMaterial)
        {
            if (mat != null)
            {
                if (effect is BasicEffect)
                {
                    BasicEffect basicEffect = (BasicEffect)effect;
                    
                    if (updatingMaterial)
                    {
                        basicEffect.VertexColorEnabled = false;
                        basicEffect.DiffuseColor = mat.DiffuseColor;

                        basicEffect.Texture = mat.DiffuseTexture;
                        basicEffect.TextureEnabled = mat.DiffuseTextureEnabled;
                    }
                    // Lighting is turned on for each static mesh when EffectQuality is Low or
                    // above, and per-pixel lighting from High and above.
                    basicEffect.LightingEnabled = (int)Options.EffectQuality >= (int)RenderingQuality.Low;
                    basicEffect.PreferPerPixelLighting = (int)Options.EffectQuality >= (int)RenderingQuality.High;
                }
                else if (effect is SkinnedEffect)
                {
                    SkinnedEffect skinnedEffect = (SkinnedEffect)effect;
                    if (actor != null)
                    {
                        // Bone transforms are set even when updatingMaterial is false, because the
                        // pose changes from frame to frame even when the material does not.
                        skinnedEffect.SetBoneTransforms(actor.SkinTransforms);
                    }
                    
                    if (updatingMaterial)
                    {
                        skinnedEffect.DiffuseColor = mat.DiffuseColor;
                        // A null or disposed texture leaves the effect's previous texture in
                        // place, unlike the BasicEffect branch, which assigns it as is.
                        if (mat.DiffuseTexture != null
                            && !mat.DiffuseTexture.IsDisposed)
                        {
                            skinnedEffect.Texture = mat.DiffuseTexture;
                        }
                    }
                    skinnedEffect.PreferPerPixelLighting = (int)Options.EffectQuality >= (int)RenderingQuality.High;
                }
                else if(updatingMaterial && effect is AlphaTestEffect)
                {
                    AlphaTestEffect alphaTestEffect = (AlphaTestEffect)effect;
                    alphaTestEffect.Texture = mat.DiffuseTexture;
                    alphaTestEffect.Alpha = mat.Alpha;
                    alphaTestEffect.ReferenceAlpha = mat.ReferenceAlpha;
                    alphaTestEffect.AlphaFunction = mat.AlphaFunction;
                }

                // A material with a semantic effect gets its tagged matrices and diffuse map
                // set through the semantic.
                if (mat.Semantic != null)
                {
                    if (Camera != null)
                    {
                        UpdateSemanticEffect(mat.Semantic, Camera, world);
                    }

                    if (updatingMaterial)
                    {
                        mat.Semantic.UpdateMaterial(mat);
                    }
                }
            }



            if (effect is IEffectMatrices)
            {
                IEffectMatrices matrices = (IEffectMatrices)effect;
                // A null world or camera leaves the effect's last matrices in place; the
                // shadow-pass overloads pass a null camera, so View and Projection must have been
                // set earlier.
                if (world != null)
                {
                    matrices.World = world.Value;
                }
                if (Camera != null)
                {
                    matrices.View = Camera.View;
                    matrices.Projection = Camera.Projection;
                }
            }
            if (effect is IEffectFog)
            {
                IEffectFog fog = (IEffectFog)effect;
                fog.FogColor = Environment.FogColor;
                fog.FogEnabled = Environment.FogEnabled;
                fog.FogEnd = Environment.FogEnd;
                fog.FogStart = Environment.FogStart;
            }

            // Always returns true; no branch reports failure.
            return true;
        }

        /// <summary>
        /// Make nucleus model if it doesn't exist
        /// </summary>
        /// <param name="actor">The actor to make data for</param>
        public void MakeActorData(IActor actor)
        {
            // The returned model is discarded; this call is made only for its loading side effect.
            IrisUtil.GetNucleusModel(actor);
        }

        /// <summary>
        /// Make nucleus model if it doesn't exist, with the mesh data already read
        /// </summary>
        /// <param name="actor">The actor to make data for</param>
        /// <param name="data">The model data the actor's meshes are set up from</param>
        public void MakeActorData(IActor actor, NucleusModelData data)
        {
            // With no custom effect, meshes of a NucleusModel get theirs from ApplyEffect and
            // parts of a Model keep their own.
            IrisUtil.GetNucleusModel(actor, null, data);
        }

        /// <summary>
        /// Detects whether an actor should be drawn
        /// </summary>
        /// <param name="actor">3D object which may need to be drawn</param>
        /// <param name="camera">Camera viewing the object</param>
        /// <param name="model">Model in the object</param>
        /// <param name="proceed">Whether to proceed drawing</param>
        protected void GetNucleusModel(IActor actor, ICamera3D camera, out NucleusModel model, out bool proceed)
        {
            model = actor.NucleusModel;

            if (model == null)
            {
                model = IrisUtil.GetNucleusModel(actor);
                
                // Not sufficient to run model based logic
                if (model == null)
                {
                    proceed = false;

                    if (actor is IModelActor)
                    {
                        IModelActor modelActor = (IModelActor)actor;
                        // Deals with queued on demand models that need to be asynchronously loaded.
                        if (modelActor.LoadOnDemand)
                        {
                            // The on-demand manager is handed the model counter by reference and
                            // may increase it for a model still being loaded.
                            OnDemandManager.CheckActor(modelActor, CullingManager, camera, ref modelsNotLoadded);
                        }
                    }
                }
                else
                {
                    proceed = true;
                }
            }
            else
            {
                proceed = true;
            }
        }

       

        /// <summary>
        /// Draw an actor in a camera
        /// </summary>
        /// <param name="actor">Actor to draw</param>
        /// <param name="camera">Camera relative to</param>
        /// <param name="light">Light to cast on the actor</param>
        public void DrawActor(IActor actor, ICamera3D camera, ILight light)
        {
            NucleusModel model;
            bool proceed;
            GetNucleusModel(actor, camera, out model, out proceed);
            if (!proceed)
                return;


            for (int i = 0; i < model.Meshes.Length; i++)
            {
                NucleusModelMesh mesh = model.Meshes[i];

                // Unloaded meshes are counted as looped too, so MeshesLooped includes meshes that
                // are never drawn.
                MeshesLooped += 1;

                if (mesh == null)
                {
                    // A null mesh slot means that mesh is not loaded yet; the on-demand manager is
                    // given the actor's world and mesh index so it can queue a load.
                    OnDemandManager.CheckMesh(actor.World, model, i, camera, CullingManager, ref meshesNotLoaded);
                }
                // If the NucleusModelMesh is loaded, then culling happens
                else
                {
                    Matrix world;
                    if (CullingManager.ShouldDraw(
                        camera, mesh, actor, out world))
                    {
                        Effect effectToDraw = mesh.Effect;

                        DrawNucleus(actor, camera, light, effectToDraw, mesh, world);
                    }
                }
            }
        }


        /// <summary>
        /// Draw a model actor in a camera
        /// </summary>
        /// <param name="actor">Actor to draw</param>
        /// <param name="cull">Whether to perform culling with this camera view before drawing</param>
        /// <param name="camera">Camera relative to</param>
        /// <param name="light">Light to cast on the actor</param>
        public void DrawActor(IActor actor, ICamera3D camera, ILight light, bool cull)
        {
            NucleusModel model = actor.NucleusModel;
            if (model == null)
            {
                model = IrisUtil.GetNucleusModel(actor);
                if (model == null)
                {
                    if (actor is IModelActor)
                    {
                        IModelActor modelActor = (IModelActor)actor;
                        if (modelActor.LoadOnDemand)
                        {
                            OnDemandManager.CheckActor(modelActor, CullingManager, camera, ref modelsNotLoadded);
                        }
                    }
                    return;
                }
            }

            for (int i = 0; i < model.Meshes.Length; i++)
            {
                MeshesLooped += 1;

                NucleusModelMesh mesh = model.Meshes[i];
                if (mesh == null)
                {
                    continue;
                }

                Matrix world;
                // ShouldDraw always runs so that it can output the world matrix; with cull false
                // its result is ignored but the matrix is still used.
                if (CullingManager.ShouldDraw(
                    camera, mesh, actor, out world) || !cull)
                {
                    Effect effectToDraw = mesh.Effect;

                    DrawNucleus(actor, camera, light, effectToDraw, mesh, world);
                }
            }
        }

        /// <summary>
        /// Draw a model actor in a camera
        /// </summary>
        /// <param name="actor">Actor to draw</param>
        /// <param name="cull">Whether to perform culling with this camera view before drawing</param>
        /// <param name="camera">Camera relative to</param>
        /// <param name="effect">The effect for rendering</param>
        public void DrawActor(IActor actor, ICamera3D camera, Effect effect, bool cull)
        {
            NucleusModel model = actor.NucleusModel;
            if (model == null)
            {
                model = IrisUtil.GetNucleusModel(actor);
                if (model == null)
                {
                    return;
                }
            }

            for (int i = 0; i < model.Meshes.Length; i++)
            {
                MeshesLooped += 1;

                NucleusModelMesh mesh = model.Meshes[i];
                if (mesh == null)
                {
                    continue;
                }

                Matrix world;
                if (CullingManager.ShouldDraw(
                    camera, mesh, actor, out world) || !cull)
                {
                    DrawNucleus(actor, camera, null, effect, mesh, world);
                }
            }
        }

        /// <summary>
        /// Draw a model actor in a camera with a custom material instead of the meshes' own
        /// </summary>
        /// <param name="actor">Actor to draw</param>
        /// <param name="camera">Camera relative to</param>
        /// <param name="mat">The material, and its effect, to draw every mesh with</param>
        /// <param name="cull">Whether to perform culling with this camera view before drawing</param>
        public void DrawActor(IActor actor, ICamera3D camera, RenderingMaterial mat, bool cull)
        {
            NucleusModel model;
            bool proceed;
            GetNucleusModel(actor, camera, out model, out proceed);
            if (!proceed)
                return;

            for (int i = 0; i < model.Meshes.Length; i++)
            {
                MeshesLooped += 1;

                NucleusModelMesh mesh = model.Meshes[i];
                if (mesh == null)
                {
                    OnDemandManager.CheckMesh(actor.World, model, i, camera, CullingManager, ref meshesNotLoaded);
                    continue;
                }

                Matrix world;
                if (CullingManager.ShouldDraw(
                    camera, mesh, actor, out world) || !cull)
                {
                    // The semantic is told which actor is being drawn before the parameters are
                    // set.
                    if (mat.Semantic != null)
                    {
                        mat.Semantic.DrawingActor(actor);
                    }

                    DrawNucleus(actor, camera, null, mat.Effect, mesh, world, mat);
                }
            }
        }


        /// <summary>
        /// Draw a model actor in a camera view without requring a Camera3D.
        /// Suitable for shadow mapping pass.
        /// </summary>
        /// <param name="actor">3D object to draw</param>
        /// <param name="effect">The effect for rendering</param>
        public void DrawActor(IActor actor, ref Vector3 CamPositiom, ref Vector3 CamTarget, BoundingFrustum frustum, Effect effect)
        {
            NucleusModel model = actor.NucleusModel;
            if (model == null)
            {
                model = IrisUtil.GetNucleusModel(actor);
                if (model == null)
                {
                    return;
                }
            }

            for (int i = 0; i < model.Meshes.Length; i++)
            {
                MeshesLooped += 1;

                NucleusModelMesh mesh = model.Meshes[i];
                Matrix world;
                if (mesh != null && CullingManager.ShouldDraw(
                    CamPositiom, CamTarget, frustum, mesh, actor, out world))
                {
                    // A null camera means View and Projection are not set here, so the effect must
                    // already carry the light's matrices.
                    DrawNucleus(actor, null, null, effect, mesh, world);
                }
            }
        }

        

        /// <summary>
        /// Draw an actor, suitable for the perspective projection flipping that shadow mapping pass
        /// needs
        /// </summary>
        /// <param name="actor">3D object to draw</param>
        /// <param name="light">Light to cast on the actor</param>
        public void DrawActor(IActor actor, ref Vector3 CamPosition, ref Vector3 CamTarget, ILight light, BoundingFrustum frustum)
        {
            NucleusModel model = actor.NucleusModel;
            if (model == null)
            {
                model = IrisUtil.GetNucleusModel(actor);
                if (model == null)
                {
                    return;
                }
            }

            for (int i = 0; i < model.Meshes.Length; i++)
            {
                MeshesLooped += 1;

                NucleusModelMesh mesh = model.Meshes[i];

                if (mesh != null)
                {
                    Effect effect = mesh.Effect;
                    Matrix world;
                    if (CullingManager.ShouldDraw(
                        CamPosition, CamTarget, frustum, mesh, actor, out world))
                    {
                        DrawNucleus(actor, null, light, effect, mesh, world);
                    }
                }
            }
        }

        /// <summary>
        /// Draw a NucleusModelMesh
        /// </summary>
        /// <param name="actor">Actor in the model</param>
        /// <param name="camera">Camera used to draw</param>
        /// <param name="light">Light used to shader</param>
        /// <param name="effect">Effect used to draw</param>
        /// <param name="mesh">Mesh to draw</param>
        /// <param name="world">World transform to draw to</param>
        private void DrawNucleus(
            IActor actor, 
            ICamera3D camera, 
            ILight light,
            Effect effect,
            NucleusModelMesh mesh,
            Matrix world)
        {
            DrawNucleus(actor, camera, light, effect, mesh, world, mesh.Material);
        }

        /// <summary>
        /// Draw a NucleusModelMesh with a given material
        /// </summary>
        /// <param name="actor">Actor in the model</param>
        /// <param name="camera">Camera used to draw</param>
        /// <param name="light">Light used to shader</param>
        /// <param name="effect">Effect used to draw</param>
        /// <param name="mesh">Mesh to draw</param>
        /// <param name="world">World transform to draw to</param>
        /// <param name="mat">Material whose values are set on the effect</param>
        private void DrawNucleus(
            IActor actor, 
            ICamera3D camera, 
            ILight light,
            Effect effect,
            NucleusModelMesh mesh,
            Matrix world,
            RenderingMaterial mat)
        {
            if (effect == null)
                return;

            // Counted before drawing, so a mesh whose passes draw nothing still counts; meshes
            // with a null effect are not counted.
            MeshesDrawn += 1;

            SetParameters(actor, effect, camera, light, world, mat, true);

            // Assumes the material is not null, even though SetParameters allows a null material.
            if (mat.Transparent)
            {
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
            }
            else
            {
                GraphicsDevice.BlendState = BlendState.Opaque;
            }

            if (mat.DoubleSided)
            {
                GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            }
            else
            {
                GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            }

            GraphicsDevice.Indices = mesh.IndexBuffer;
            GraphicsDevice.SetVertexBuffer(mesh.VertexBuffer);

            int num = effect.CurrentTechnique.Passes.Count;

            // PrimitiveCount is already a triangle count for TriangleList.
            trianglesDrawn += mesh.PrimitiveCount;
            for (int n = 0; n < num; n++)
            {
                effect.CurrentTechnique.Passes[n].Apply();


                if (mesh.IndexBuffer == null)
                {
                    // Without an index buffer, vertices are read in order from the start of the
                    // vertex buffer, and VertexOffset and StartIndex are not used.
                    GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, mesh.PrimitiveCount);
                }
                else
                {
                    GraphicsDevice.DrawIndexedPrimitives(
                        PrimitiveType.TriangleList,
                        mesh.VertexOffset,
                        0,
                        mesh.NumVertices,
                        mesh.StartIndex,
                        mesh.PrimitiveCount);
                }
            }
            // Culling is put back to the default after each mesh, so a double-sided mesh never
            // leaves CullNone set for the next draw.
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        /// <summary>
        /// Applying a new RenderingOptions to the render manager
        /// </summary>
        public void ApplyOptions(RenderingOptions options)
        {
            Options = options;

            // Lighting on the shared effect is chosen from ShadowQuality, while SetParameters and
            // ApplyEffect use EffectQuality; the two settings act independently.
            if (options.ShadowQuality == RenderingQuality.Low)
            {
                Effect.PreferPerPixelLighting = false;
                Effect.LightingEnabled = false;
            }
            else if ((int)options.ShadowQuality >= (int)RenderingQuality.Medium)
            {
                // EnableDefaultLighting turns on the standard three-light rig and also turns
                // lighting on.
                Effect.EnableDefaultLighting();
            }

            if ((int)options.ShadowQuality >= (int)RenderingQuality.High)
            {
                Effect.PreferPerPixelLighting = true;
            }
        }

        /// <summary>
        /// Assigns an effect to a mesh. Skinned models get a new SkinnedEffect,
        /// static ones a clone of the basic effect.
        /// </summary>
        /// <param name="model">The model the mesh belongs to</param>
        /// <param name="mesh">The mesh to apply the effect to</param>
        public void ApplyEffect(NucleusModel model, NucleusModelMesh mesh)
        {
            if (model.Skinned)
            {
                SkinnedEffect skinnedEffect = new SkinnedEffect(GraphicsDevice);
                skinnedEffect.EnableDefaultLighting();
                mesh.Effect = skinnedEffect;
                mesh.Material.Effect = mesh.Effect;

                // Only above Low; at Low, the three directional lights keep whatever
                // EnableDefaultLighting already set.
                if ((int)Options.EffectQuality > (int)RenderingQuality.Low)
                {
                    skinnedEffect.DirectionalLight0.Enabled = true;
                    skinnedEffect.DirectionalLight1.Enabled = true;
                    skinnedEffect.DirectionalLight2.Enabled = true;
                }
            }
            else
            {
                // Each static mesh gets its own clone of the shared effect, so per-mesh material
                // changes do not leak between meshes; later changes to the shared effect do not
                // reach existing clones.
                mesh.Effect = Effect.Clone();
                mesh.Material.Effect = mesh.Effect;
            }
        }

        /// <summary>
        /// Remove an actor from the manager
        /// </summary>
        /// <param name="actor">Actor to remove</param>
        public void RemoveActor(IActor actor)
        {

        }

        /// <summary>
        /// Disposes the shared basic effect. Mesh effects are clones and stay with their meshes.
        /// </summary>
        public void Dispose()
        {
            Effect.Dispose();
        }
    }
}
