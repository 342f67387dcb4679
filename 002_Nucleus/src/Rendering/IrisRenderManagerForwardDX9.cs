/*
 * Draws the scene in forward passes and holds the sub-managers that help with it. EndDraw sets
 * device states and, when post processing renders to a target, binds an offscreen target. It then
 * lets the shadow manager compute shadows, clears to the fog colour, and has the object manager
 * draw all actors with the ambient light and then through the overload without a light. Finally it
 * unbinds the target, runs post processing and draws debug shapes. The DrawActor overloads resolve
 * an actor's NucleusModel, cull each mesh and hand it to DrawNucleus, which calls SetParameters to
 * fill the effect and pick a technique before issuing draw calls. Sub-managers are built in the
 * constructor and kept in allManagers, which ApplyOptions and Reset walk in order.
 */
namespace Nucleus.Rendering
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a forward render manager.
    /// </summary>
    public class IrisRenderManagerForwardDX9 : IIrisRenderManager
    {
        #region Properties
        /// <summary>
        /// Holds each sub-manager that takes rendering options and resets; ApplyOptions and Reset
        /// walk it in insertion order: culling, render targets, light mapping, shadows, objects,
        /// post processing.
        /// </summary>
        protected List<IIrisManager> allManagers;
        protected GraphicsDevice device;
        /// <summary>
        /// The loaded base effect; MakeActorData and GetNucleusModel build models with it, and
        /// ApplyEffect clones it for each mesh.
        /// </summary>
        protected ForwardEffect forwardEffect;
        /// <summary>
        /// Set by ApplyOptions; SetParameters reads its ShadowQuality, so it must be set before
        /// drawing, which the constructor does by applying Medium.
        /// </summary>
        protected RenderingOptions currentOptions;
        protected Core core;
        /// <summary>
        /// Per-frame statistics: EndDraw zeroes meshesDrawn, meshesNotLoaded, meshesLooped and
        /// trianglesDrawn at the start of each frame, and the draw methods raise them.
        /// actorsNotLoaded is not zeroed there and is only changed by reference through
        /// OnDemandManager.CheckActor.
        /// </summary>
        protected int meshesDrawn = 0;
        protected int meshesNotLoaded = 0;
        protected int meshesLooped = 0;
        protected int actorsNotLoaded = 0;
        protected int trianglesDrawn = 0;
        /// <summary>
        /// Gets the number of meshes drawn last frame.
        /// </summary>
        public int MeshesDrawn
        {
            get { return this.meshesDrawn; }
        }

        /// <summary>
        /// Gets the number of meshes that aren't loaded.
        /// </summary>
        public int MeshesNotLoaded
        {
            get { return this.meshesNotLoaded; }
        }

        /// <summary>
        /// Gets the number of meshes currently checked for loading, many mesh might not actually be attempted to load.
        /// </summary>
        public int MeshesLooped
        {
            get { return this.meshesLooped; }
        }

        /// <summary>
        /// Gets the number of actors that have no NucleusModel.
        /// </summary>
        public int ActorsNotLoaded
        {
            get { return this.actorsNotLoaded; }
        }

        /// <summary>
        /// Gets the number of triangles drawn.
        /// </summary>
        public int TrianglesDrawn
        {
            get { return this.trianglesDrawn; }
        }

        /// <summary>
        /// Gets the graphics type for this renderer. 
        /// </summary>
        public RenderingType RenderingType
        {
            get { return RenderingType.ForwardDX9; }
        }

        /// <summary>
        /// Its BeginDraw and EndDraw bracket every frame drawn by EndDraw, and Reset clears it.
        /// </summary>
        protected RenderAction renderAction;
        /// <summary>
        /// Gets the render action manager for this renderer.
        /// </summary>
        public RenderAction RenderAction
        {
            get { return this.renderAction; }
        }

        protected ShapeDrawer shapeDrawer;
        /// <summary>
        /// Gets a geometric shape drawer that draws using 3D techniques.
        /// </summary>
        public ShapeDrawer ShapeDrawer
        {
            get { return shapeDrawer; }
        }

        protected ILightMappingManager lightMappingManager;
        /// <summary>
        /// Gets the light mapping manager.
        /// </summary>
        public ILightMappingManager LightMappingManager
        {
            get { return this.lightMappingManager; }
        }

        protected IObjectManager objectManager;
        /// <summary>
        /// Gets the visible object manager.
        /// </summary>
        public IObjectManager ObjectManager
        {
            get { return this.objectManager; }
        }

        protected IRenderTargetManager renderTargetManager;
        /// <summary>
        /// Gets the render target manager.
        /// </summary>
        public IRenderTargetManager RenderTargetManager
        {
            get { return this.renderTargetManager; }
        }

        protected IShadowManager shadowManager;
        /// <summary>
        /// Gets the shadow manager.
        /// </summary>
        public IShadowManager ShadowManager
        {
            get { return this.shadowManager; }
        }

        protected ICuller cullingManager;
        /// <summary>
        /// Gets the culling manager.
        /// </summary>
        public ICuller CullingManager
        {
            get { return this.cullingManager; }
        }

        protected IPostProcessorManager postProcessorManager;
        /// <summary>
        /// Gets the postprocessor manager.
        /// </summary>
        public IPostProcessorManager PostProcessorManager
        {
            get { return this.postProcessorManager; }
        }

        protected AmbientLight ambientLight;
        /// <summary>
        /// Gets the ambient light manager.
        /// </summary>
        /// <remarks>
        /// There can be only one ambient light at a time, so manager for it is guarunteed.
        /// </remarks>
        public AmbientLight AmbientLight
        {
            get { return this.ambientLight; }
        }

        /// <summary>
        /// When a handler is attached, EndDraw calls it instead of binding the render target
        /// manager's screen target, so outside code chooses the target the scene is drawn into when
        /// RenderToTarget is set.
        /// </summary>
        public event SetVoid SetScreenTarget;
        protected bool renderWireframe;
        /// <summary>
        /// Gets or sets whether geometry is rendered in wireframe.
        /// </summary>
        public bool RenderWireframe
        {
            get
            {
                return this.renderWireframe;
            }
            set
            {
                this.renderWireframe = value;
            }
        }

        protected RenderingEnvironment environment;
        /// <summary>
        /// Gets or sets the rendering environment.
        /// </summary>
        /// <remarks>
        /// The rendering environment controls sunlight, day/night and fog features.
        /// </remarks>
        public RenderingEnvironment Environment
        {
            get
            {
                return this.environment;
            }
            set
            {
                this.environment = value;
            }
        }

        protected OnDemandManager onDemandManager;
        /// <summary>
        /// Gets the on demand manager.
        /// </summary>
        public OnDemandManager OnDemandManager
        {
            get { return this.onDemandManager; }
        }

        protected PickingManager_Color pickingManager;
        /// <summary>
        /// Gets the picking manager.
        /// </summary>
        public PickingManager_Color PickingManager
        {
            get { return this.pickingManager; }
        }

        /// <summary>
        /// Created by MakeWireframeRasterizer and assigned to the device in EndDraw when
        /// RenderWireframe is true.
        /// </summary>
        protected RasterizerState wireframeState;
        /// <summary>
        /// Gets the wireframe rasterizer state.
        /// </summary>
        public RasterizerState WireframeState
        {
            get { return this.wireframeState; }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// MakeWireframeRasterizer runs first because it needs no other state. OnDemandManager,
        /// AmbientLight, RenderAction, PickingManager_Color and ShapeDrawer are not registered in
        /// allManagers, so options never reach them and only the last three are reset by hand in
        /// Reset.
        /// </summary>
        public IrisRenderManagerForwardDX9()
        {
            this.MakeWireframeRasterizer();

            this.core = Core.Instance;
            this.allManagers = new List<IIrisManager>();

            this.device = core.GraphicsDevice;

            this.environment = new RenderingEnvironment();

            this.onDemandManager = new OnDemandManager();

            this.ambientLight = new AmbientLight();

            // Sub-managers are built after core and device are assigned, since this renderer is
            // handed to them.
            this.cullingManager = new DefaultCullingManager(this);
            this.AddManager(this.cullingManager);

            this.renderTargetManager = new DefaultRenderTargetManager();
            this.AddManager(this.renderTargetManager);

            this.lightMappingManager = new LightMappingManager(this);
            this.AddManager(this.lightMappingManager);

            this.shadowManager = new ShadowManagerForwardDX9(this);
            this.AddManager(this.shadowManager);

            this.objectManager = new ObjectManager(this);
            this.AddManager(this.objectManager);

            this.postProcessorManager = new PostProcessorManager();
            this.AddManager(this.postProcessorManager);

            this.renderAction = new RenderAction();

            this.pickingManager = new PickingManager_Color(this);

            this.shapeDrawer = new ShapeDrawer();

            // Reach-profile devices load the 2.0 shader asset and all other profiles the 3.0 one;
            // both are wrapped in the same ForwardEffect type.
            if (device.GraphicsProfile == GraphicsProfile.Reach)
                this.forwardEffect = new ForwardEffect(core.ContentManager.Load<Effect>("shaders\\ForwardEffect.2.0"));
            else
                this.forwardEffect = new ForwardEffect(core.ContentManager.Load<Effect>("shaders\\ForwardEffect.3.0"));

            // Must stay after every AddManager call, since ApplyOptions only reaches managers
            // already in allManagers.
            this.ApplyOptions(RenderingOptions.Medium);
        }

        protected virtual void MakeWireframeRasterizer()
        {
            // A new state is built only when none exists or the old one was disposed, so repeated
            // calls from Reset reuse the same object.
            if (wireframeState == null || wireframeState.IsDisposed)
            {
                wireframeState = new RasterizerState();
                wireframeState.FillMode = FillMode.WireFrame;
                // Culls counter-clockwise faces like the solid
                // RasterizerState.CullCounterClockwise used in EndDraw, so wireframe shows the
                // same faces as normal drawing.
                wireframeState.CullMode = CullMode.CullCounterClockwiseFace;
            }
        }
        #endregion

        #region Methods
        public void ApplyOptions(RenderingOptions options)
        {
            // Stored for SetParameters, which falls back to unshadowed techniques when
            // ShadowQuality is Low.
            currentOptions = options;
            
            //apply options to all managers
            for (int i = 0; i < allManagers.Count; i++)
            {
                allManagers[i].ApplyOptions(options);
            }
        }

        protected void AddManager(IIrisManager manager)
        {
            this.allManagers.Add(manager);
        }


        /// <summary>
        /// Submits a Light object to the most suitable manager (point lights, when submitted, cannot be part of Unlit or Normal render queues).
        /// </summary>
        /// <param name="light">Must be an ILight</param>
        public void SubmitLight(object light)
        {
            // Objects that are not ILight are ignored without an error; RemoveLight below does the
            // same.
            if (light is ILight == true)
                this.ObjectManager.SubmitLight((ILight)light);
        }

        /// <summary>
        /// Removes all information related to a Light object (point lights, when submitted, cannot be part of Unlit or Normal render queues).
        /// </summary>
        /// <param name="light">Must be an ILight</param>
        public void RemoveLight(object light)
        {
            if (light is ILight == true)
                ObjectManager.RemoveLight((ILight)light);
        }

        /// <summary>
        /// Clears list of submitted actors.
        /// </summary>
        public void Reset()
        {
            //reset stuff
            this.ShapeDrawer.Reset();
            // Components outside allManagers are reset by hand first. Then the registered managers
            // are reset in order, wireframe is turned off, and the wireframe state is recreated if
            // it was disposed.
            this.RenderAction.Reset();

            PickingManager.Reset();

            //reset all managers
            for (int i = 0; i < allManagers.Count; i++)
            {
                allManagers[i].Reset();
            }

            RenderWireframe = false;

            MakeWireframeRasterizer();

        }

        /// <summary>
        /// Executes all necessary tasks in order to render the actors.
        /// </summary>
        public void EndDraw()
        {

            // BeginDraw is paired with a RenderAction.EndDraw call on both exits, including the
            // early return when there is no 3D camera.
            RenderAction.BeginDraw();

            ICamera3D camera = core.CameraManager.Camera3D;

            meshesDrawn = 0;
            meshesNotLoaded = 0;
            meshesLooped = 0;
            trianglesDrawn = 0;

            // Without a camera nothing is drawn, and the four counters stay at zero for this
            // frame.
            if (camera == null)
            {
                this.RenderAction.EndDraw();
                return;
            }

            // In editor mode the picking manager draws first, before any scene state is set.
            if (core.Editor == true)
                PickingManager.Draw();

            Matrix camView = camera.View;
            Matrix camProj = camera.Projection;

            // Depth, blend and rasterizer states are set before the render target and shadow work.
            // Depth and blend are set again after the clear, so the actor passes do not start from
            // state left by ComputeShadows.
            device.DepthStencilState = DepthStencilState.Default;
            device.BlendState = BlendState.Opaque;
            

            if (RenderWireframe == true)
                device.RasterizerState = wireframeState;
            else
                device.RasterizerState = RasterizerState.CullCounterClockwise;

            // With RenderToTarget the scene goes into an offscreen target: the SetScreenTarget
            // handler's choice if one is attached, otherwise the render target manager's screen
            // target.
            if (postProcessorManager.RenderToTarget == true)
            {
                if (SetScreenTarget == null)
                {
                    device.SetRenderTarget(RenderTargetManager.GetScreenTarget());
                }
                else
                    SetScreenTarget();
            }

            // APPLY SHADOW MAP TO SCENE.
            this.ShadowManager.ComputeShadows(camera);

            // CLEAR THE BACK BUFFER
            device.Clear(new Color(Environment.FogColor));

            // SET THE STATES
            device.DepthStencilState = DepthStencilState.Default;
            device.BlendState = BlendState.Opaque;

            // DRAW MODELS
            this.ObjectManager.DrawAllActors(camera, this.AmbientLight);


            // Blend state is reset to opaque between and after the two actor passes, so blending
            // left by one pass does not carry into the next.
            device.BlendState = BlendState.Opaque;

            this.ObjectManager.DrawAllActors(camera);

            device.BlendState = BlendState.Opaque;

            // Unbinds the offscreen target so the back buffer is current when the post processor
            // draws.
            if (postProcessorManager.RenderToTarget == true)
            {
                device.SetRenderTarget(null);
            }

            // Post processing runs before the shapes, so the shapes are drawn over its result and
            // are not processed by it.
            this.PostProcessorManager.Draw(this, camera);

            //draw shapes

            this.ShapeDrawer.DrawEverything(camera);

            this.RenderAction.EndDraw();
        }

        /// <summary>
        /// Updates a SemanticEffect.
        /// </summary>
        public void UpdateSemanticEffect(SemanticEffect semantic, ICamera3D camera, Matrix? world)
        {
            Matrix worldIn = camera.View;
            Matrix view = camera.Projection;
            semantic.UpdateData(world, ref worldIn, ref view);
        }

        /// <summary>
        /// Sets all Material parameters.
        /// </summary>
        /// <param name="effect">Effect</param>
        /// <param name="Camera">Camera</param>
        /// <param name="world">World</param>
        /// <param name="mat">Material</param>
        /// <param name="updatingMaterial">True, if the material's values are copied onto the effect.</param>
        public bool SetParameters(IActor actor, Effect effect, ICamera3D Camera, ILight light, Matrix? world, RenderingMaterial mat,
            bool updatingMaterial)
        {
            // With updatingMaterial, the material values are copied and semantic techniques are
            // skipped, yet the matrices, forward effect and shadow parameters below still apply.
            if (updatingMaterial == true && mat != null)
            {
                // Material values are copied only to effects implementing IMaterialEffect; other
                // effects keep their own values.
                if (effect is IMaterialEffect)
                {
                    IMaterialEffect materialEffect = ((IMaterialEffect)effect);

                    materialEffect.DiffuseTexture = mat.DiffuseTexture;
                    materialEffect.DiffuseTextureEnabled = mat.DiffuseTextureEnabled;
                    materialEffect.DiffuseColor = mat.DiffuseColor;
                    materialEffect.LightMapEnabled = mat.LightMapTextureEnabled;
                    materialEffect.LightMapTexture = mat.LightMapTexture;
                    materialEffect.NormalMapTexture = mat.NormalMapTexture;
                    materialEffect.NormalMapTextureEnabled = mat.NormalMapEnabled;
                    materialEffect.SpecularIntensity = mat.SpecularIntensity;
                    materialEffect.SpecularPower = mat.SpecularPower;

                }
            }

            else
            {
                // For semantic materials the semantic effect is updated from camera, world and
                // material, and then the light type decides. Point and spot lights return false,
                // so the mesh is not drawn. Directional and ambient lights select the semantic's
                // matching technique, or return false when that technique is null. A null light or
                // any other type leaves the technique unchanged.
                if (mat != null && mat.Semantic != null)
                {
                    if (Camera != null)
                    {
                        Matrix worldIn = Camera.View;
                        Matrix view = Camera.Projection;
                        UpdateSemanticEffect(mat.Semantic, Camera, world);
                    }

                    mat.Semantic.UpdateMaterial(mat);

                    if (light is PointLight)
                    {
                        return false;
                    }

                    else if (light is DirectionalLight)
                    {
                        if (mat.Semantic != null)
                        {
                            if (mat.Semantic.Directional == null)
                                return false;
                            else
                                mat.Semantic.Effect.CurrentTechnique = mat.Semantic.Directional;

                        }
                    }

                    else if (light is SpotLight)
                    {
                        return false;
                    }

                    else if (light is AmbientLight)
                        if (mat.Semantic != null)
                        {
                            if (mat.Semantic.Ambient == null)
                                return false;
                            else
                                mat.Semantic.Effect.CurrentTechnique = mat.Semantic.Ambient;

                        }

                }
            }
            // World is set only when a matrix is given, and view and projection only when there is
            // a camera. The frustum-based DrawActor overloads pass no camera, so those effects
            // keep whatever view and projection they already hold.
            if (effect is IEffectMatrices)
            {
                IEffectMatrices worldEffect = (IEffectMatrices)effect;

                if (world.HasValue == true)
                    worldEffect.World = world.Value;

                if (Camera != null)
                {
                    worldEffect.View = Camera.View;
                    worldEffect.Projection = Camera.Projection;
                }
            }

            // Fog and light-map settings are copied on every call, so changes to Environment or
            // LightMappingManager take effect on the next mesh drawn.
            if (effect is ForwardEffect)
            {
                ForwardEffect NucEffect = (ForwardEffect)effect;

                NucEffect.FogStart = Environment.FogStart;
                NucEffect.FogEnd = Environment.FogEnd;
                NucEffect.FogColor = Environment.FogColor;

                NucEffect.LightMap = LightMappingManager.LightMapping;

                if (Camera != null)
                {
                    NucEffect.EyePosition = Camera.Position;
                    NucEffect.FarPlane = Camera.FarPlane;
                }

                // An actor with SkinTransforms gets its bone matrices uploaded and selects the
                // skinned variant of every technique below.
                bool skinned = false;

                if (actor != null && actor.SkinTransforms != null)
                {
                    NucEffect.MatBones = actor.SkinTransforms;
                    skinned = true;
                }
                
                // With a null light, intensity, colour and technique are left as they were.
                if (light != null)
                {
                    NucEffect.Intensity = light.Intensity;
                    NucEffect.Color = light.Color;
                }

                // The technique depends on light type, shadowing and skinning. For example, a
                // shadowed point light on a non-skinned actor at Medium quality selects
                // Tech_IrisPointLightShadowedForward, and the same light at Low quality selects
                // Tech_IrisPointLightForward.
                if (light is PointLight)
                {
                    PointLight pointLight = light as PointLight;
                    NucEffect.LightRange = pointLight.Range;
                    NucEffect.LightPosition = pointLight.Position;
                    if (Camera != null)
                        NucEffect.EyePosition = Camera.Position;
                    
                    // Low shadow quality turns shadows off, as no shadow maps are drawn.
                    if (pointLight.ShadowType == ShadowType.Shadowed && 
                        currentOptions.ShadowQuality != RenderingQuality.Low)
                    {
                        if (skinned)
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisPointLightShadowedForwardSkinned;
                        else
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisPointLightShadowedForward;
                    }
                    else
                    {
                        if (skinned)
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisPointLightForwardSkinned;
                        else
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisPointLightForward;
                    }
                }

                else if (light is DirectionalLight)
                {
                    DirectionalLight directionalLight = (DirectionalLight)light;
                    NucEffect.LightDirection = directionalLight.Direction;

                    if (directionalLight.ShadowType == ShadowType.Shadowed && 
                        currentOptions.ShadowQuality != RenderingQuality.Low)
                    {
                        if (skinned)
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisDirectionalLightForwardShadowedSkinned;
                        else
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisDirectionalLightForwardShadowed;
                    }
                    else
                    {
                        if (skinned)
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisDirectionalLightForwardSkinned;
                        else
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisDirectionalLightForward;
                    }
                }

                else if (light is SpotLight)
                {
                    // Spot lights set both the positional values used by point lights and the
                    // direction used by directional lights.
                    SpotLight spotLight = (SpotLight)light;

                    NucEffect.LightRange = spotLight.Range;
                    NucEffect.LightPosition = spotLight.Position;

                    NucEffect.LightDirection = spotLight.Direction;

                    if (spotLight.ShadowType == ShadowType.Shadowed && 
                        currentOptions.ShadowQuality != RenderingQuality.Low)
                    {
                        if (skinned)
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisSpotLightForwardShadowedSkinned;
                        else
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisSpotLightForwardShadowed;
                    }
                    else
                    {
                        if (skinned)
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisSpotLightForwardSkinned;
                        else
                            NucEffect.CurrentTechnique = NucEffect.Tech_IrisSpotLightForward;
                    }
                }

                else if (light is AmbientLight)
                {
                    // Ambient light sets no position, range or direction, only the intensity and
                    // colour assigned above.
                    if (skinned)
                        NucEffect.CurrentTechnique = NucEffect.Tech_AmbientLightForwardSkinned;
                    else
                        NucEffect.CurrentTechnique = NucEffect.Tech_AmbientLightForward;
                }
            }

            // Runs for every effect type and every light, including null, after the technique has
            // been chosen.
            ShadowManager.SetParameters(actor, light, effect);

            // True tells DrawNucleus to draw the mesh; each false return above skips it without
            // counting it.
            return true;
        }

        /// <summary>
        /// Makes a NucleusMode from an Actor.
        /// </summary>
        public void MakeActorData(IActor actor)
        {
            IrisUtil.GetNucleusModel(actor, forwardEffect);
        }

        /// <summary>
        /// Makes a NucleusModel from an Actor and NucleusModelData.
        /// </summary>
        public void MakeActorData(IActor actor, NucleusModelData data)
        {
            IrisUtil.GetNucleusModel(actor, forwardEffect, data);
        }

        /// <summary>
        /// Uses the actor's cached model, or asks IrisUtil to build one with the forward effect.
        /// When neither gives a model, proceed is false, and an IModelActor set to LoadOnDemand is
        /// passed to OnDemandManager.CheckActor together with actorsNotLoaded by reference.
        /// </summary>
        protected void GetNucleusModel(IActor actor, ICamera3D camera, out NucleusModel model, out bool proceed)
        {
            model = actor.NucleusModel;
            if (model == null)
            {
                model = IrisUtil.GetNucleusModel(actor, forwardEffect);

                if (model == null)
                {
                    proceed = false;

                    if (actor is IModelActor)
                    {
                        IModelActor modelActor = (IModelActor)actor;
                        if (modelActor.LoadOnDemand == true)
                        {
                            this.OnDemandManager.CheckActor(modelActor, CullingManager, camera, ref actorsNotLoaded);
                        }
                    }

                    return;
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
        /// Draws a drawable.
        /// </summary>
        /// <param name="actor">Actor to draw.</param>
        /// <param name="light">Lighting data.</param>
        public void DrawActor(IActor actor, ICamera3D camera, ILight light)
        {
            NucleusModel model;
            bool proceed;

            GetNucleusModel(actor, camera, out model, out proceed);

            if (proceed == false)
                return;

            // meshesLooped counts every mesh slot, null or not. Null slots go to
            // OnDemandManager.CheckMesh with meshesNotLoaded by reference, while other meshes are
            // drawn only if the culler accepts them, and the culler also yields their world
            // matrix.
            for (int i = 0; i < model.Meshes.Length; i++)
            {
                NucleusModelMesh mesh = model.Meshes[i];
                meshesLooped++;
                if (mesh != null)
                {

                    Matrix world;
                    if (CullingManager.ShouldDraw(camera, mesh, actor, out world))
                    {
                        DrawNucleus(actor, camera, light, mesh.Effect, mesh, world);
                    }

                }
                else
                    this.OnDemandManager.CheckMesh(actor.World, model, i, camera, CullingManager, ref meshesNotLoaded);
            }
        }

        /// <summary>
        /// Draws a drawable.
        /// </summary>
        /// <param name="actor">Actor to draw.</param>
        /// <param name="light">Lighting data.</param>
        public void DrawActor(IActor actor, ICamera3D camera, ILight light, bool cull)
        {
            NucleusModel model;
            bool proceed;

            GetNucleusModel(actor, camera, out model, out proceed);

            if (proceed == false)
                return;

            for (int i = 0; i < model.Meshes.Length; i++)
            {
                NucleusModelMesh mesh = model.Meshes[i];
                meshesLooped++;
                if (mesh != null)
                {

                    Matrix world;
                    // With cull false the mesh is drawn even when ShouldDraw rejects it;
                    // ShouldDraw is still called first, since it supplies the world matrix.
                    if (CullingManager.ShouldDraw(camera, mesh, actor, out world) || cull == false)
                    {
                        DrawNucleus(actor, camera, light, mesh.Effect, mesh, world);
                    }

                }
                else
                    this.OnDemandManager.CheckMesh(actor.World, model, i, camera, CullingManager, ref meshesNotLoaded);
            }
        }

        /// <summary>
        /// Draws every mesh with the one given effect and no light, so SetParameters runs the
        /// semantic path of each mesh's own material but selects no light technique.
        /// </summary>
        public void DrawActor(IActor actor, ICamera3D camera, Effect effect, bool cull)
        {
            NucleusModel model;
            bool proceed;

            GetNucleusModel(actor, camera, out model, out proceed);

            if (proceed == false)
                return;

            for (int i = 0; i < model.Meshes.Length; i++)
            {
                NucleusModelMesh mesh = model.Meshes[i];
                meshesLooped++;
                if (mesh != null)
                {

                    Matrix world;
                    if (CullingManager.ShouldDraw(camera, mesh, actor, out world) || cull == false)
                    {
                        DrawNucleus(actor, camera, null, effect, mesh, world);
                    }

                }
                else
                    this.OnDemandManager.CheckMesh(actor.World, model, i, camera, CullingManager, ref meshesNotLoaded);
            }
        }

        /// <summary>
        /// Draws with the material's effect and passes the material itself, so DrawNucleus copies
        /// its values onto the effect; the semantic, if any, is told which actor is being drawn
        /// before each accepted mesh.
        /// </summary>
        public void DrawActor(IActor actor, ICamera3D camera, RenderingMaterial mat, bool cull)
        {
            NucleusModel model;
            bool proceed;

            GetNucleusModel(actor, camera, out model, out proceed);

            if (proceed == false)
                return;

            for (int i = 0; i < model.Meshes.Length; i++)
            {
                NucleusModelMesh mesh = model.Meshes[i];
                meshesLooped++;
                if (mesh != null)
                {

                    Matrix world;
                    if (CullingManager.ShouldDraw(camera, mesh, actor, out world) || cull == false)
                    {
                        if (mat.Semantic != null)
                            mat.Semantic.DrawingActor(actor);

                        DrawNucleus(actor, camera, null, mat.Effect, mesh, world, mat);
                    }

                }
                else
                    this.OnDemandManager.CheckMesh(actor.World, model, i, camera, CullingManager, ref meshesNotLoaded);
            }
        }

        /// <summary>
        /// Culls against a given frustum, position and target instead of an ICamera3D, and passes
        /// no camera on to drawing. Null mesh slots are counted in meshesLooped but get no
        /// on-demand check.
        /// </summary>
        public void DrawActor(IActor actor, ref Vector3 CamPosition, ref Vector3 CamTarget, ILight light,
            BoundingFrustum frustum)
        {
            NucleusModel model;
            bool proceed;

            GetNucleusModel(actor, frustum, ref CamPosition, ref CamTarget, out model, out proceed);

            if (proceed == false)
                return;

            for (int i = 0; i < model.Meshes.Length; i++)
            {
                NucleusModelMesh mesh = model.Meshes[i];
                meshesLooped++;
                if (mesh != null)
                {
                    Matrix world;
                    if (CullingManager.ShouldDraw(CamPosition, CamTarget, frustum, mesh, actor, out world))
                    {
                        DrawNucleus(actor, null, light, mesh.Effect, mesh, world);
                    }
                }
            }
        }

        /// <summary>
        /// Like the frustum overload above, except that every mesh is drawn with the given effect
        /// and no light.
        /// </summary>
        public void DrawActor(IActor actor, ref Vector3 CamPosition, ref Vector3 CamTarget,
            BoundingFrustum frustum, Effect effect)
        {
            NucleusModel model;
            bool proceed;

            GetNucleusModel(actor, frustum, ref CamPosition, ref CamTarget, out model, out proceed);

            if (proceed == false)
                return;

            for (int i = 0; i < model.Meshes.Length; i++)
            {
                NucleusModelMesh mesh = model.Meshes[i];
                meshesLooped++;
                if (mesh != null)
                {
                    Matrix world;
                    if (CullingManager.ShouldDraw(CamPosition, CamTarget, frustum, mesh, actor, out world))
                    {
                        DrawNucleus(actor, null, null, effect, mesh, world);
                    }
                }
            }
        }

        /// <summary>
        /// Same as the camera-based GetNucleusModel, except that the on-demand check for an
        /// unloaded actor uses the frustum and the position and target passed by reference.
        /// </summary>
        protected void GetNucleusModel(IActor actor, BoundingFrustum frustum, ref Vector3 lightPosition, ref Vector3 lightTarget,
            out NucleusModel model, out bool proceed)
        {
            model = actor.NucleusModel;
            if (model == null)
            {
                model = IrisUtil.GetNucleusModel(actor, forwardEffect);

                if (model == null)
                {
                    proceed = false;

                    if (actor is IModelActor)
                    {
                        IModelActor modelActor = (IModelActor)actor;
                        if (modelActor.LoadOnDemand == true)
                        {
                            this.OnDemandManager.CheckActor(modelActor, CullingManager, ref lightPosition, ref lightTarget, frustum, ref actorsNotLoaded);
                        }
                    }

                    return;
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
        /// Used when a custom material is given: SetParameters copies the material onto the effect
        /// instead of running its semantic path. Nothing is drawn or counted when the effect is
        /// null or SetParameters returns false.
        /// </summary>
        protected void DrawNucleus(IActor actor, ICamera3D camera, ILight light, Effect effect, NucleusModelMesh mesh, Matrix world,
            RenderingMaterial customMat)
        {
            if (effect == null)
                return;
            bool success = SetParameters(actor, effect, camera, light, world, customMat, true);
            if (success == false)
                return;
            meshesDrawn++;

            device.Indices = mesh.IndexBuffer;
            device.SetVertexBuffer(mesh.VertexBuffer);
            // trianglesDrawn grows once per mesh, not per pass: a mesh with PrimitiveCount 200
            // drawn by a two-pass technique adds 200 triangles and 1 to meshesDrawn, but is drawn
            // twice.
            trianglesDrawn += mesh.PrimitiveCount;
            EffectPassCollection passes = effect.CurrentTechnique.Passes;
            for (int j = 0, count = passes.Count; j < count; j++)
            {
                passes[j].Apply();

                // Without an index buffer the vertices are drawn as a plain triangle list from the
                // first vertex; otherwise the mesh's vertex offset, start index and vertex count
                // select its range of the buffers.
                if (mesh.IndexBuffer == null)
                {
                    device.DrawPrimitives(PrimitiveType.TriangleList, 0, mesh.PrimitiveCount);
                }
                else
                {
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, mesh.VertexOffset, 0, mesh.NumVertices, mesh.StartIndex, mesh.PrimitiveCount);
                }
            }
        }

        /// <summary>
        /// Used for normal drawing: SetParameters gets the mesh's own material with
        /// updatingMaterial false, so semantic materials take their semantic path; the draw calls
        /// match the overload above.
        /// </summary>
        protected void DrawNucleus(IActor actor, ICamera3D camera, ILight light, Effect effect, NucleusModelMesh mesh, Matrix world)
        {
            if (effect == null)
                return;
            bool success = SetParameters(actor, effect, camera, light, world, mesh.Material, false);
            if (success == false)
                return;
            meshesDrawn++;

            device.Indices = mesh.IndexBuffer;
            device.SetVertexBuffer(mesh.VertexBuffer);
            trianglesDrawn += mesh.PrimitiveCount;
            EffectPassCollection passes = effect.CurrentTechnique.Passes;
            for (int j = 0, count = passes.Count; j < count; j++)
            {
                passes[j].Apply();

                if (mesh.IndexBuffer == null)
                {
                    device.DrawPrimitives(PrimitiveType.TriangleList, 0, mesh.PrimitiveCount);
                }
                else
                {
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, mesh.VertexOffset, 0, mesh.NumVertices, mesh.StartIndex, mesh.PrimitiveCount);
                }
            }
        }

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
        /// Sets Effect to be used by a mesh.
        /// </summary>
        public void ApplyEffect(NucleusModel model, NucleusModelMesh mesh)
        {
            // Each mesh gets its own clone of the forward effect, so per-mesh parameter values do
            // not overwrite one another, and its material points at that same clone.
            mesh.Effect = forwardEffect.Clone();
            mesh.Material.Effect = mesh.Effect;
        }

        /// <summary>
        /// Send an actor referene in order to remove all memory from the manager if it has been submitted.
        /// </summary>
        /// <param name="actor">The actor to remove.</param>
        public void RemoveActor(IActor actor)
        {
            // Removal is forwarded to the object manager only; the other registered managers are
            // not told.
            this.ObjectManager.RemoveActor(actor);
        }

        /// <summary>
        /// Does nothing in this class. 
        /// </summary>
        public void StartDraw()
        {

        }
        /// <summary>
        /// Does nothing in this class. 
        /// </summary>
        public void StartDraw(IControl control)
        {

        }

        /// <summary>
        /// Does nothing in this class. 
        /// </summary>
        public void EndDraw(IControl control)
        {

        }

        /// <summary>
        /// Disposes this IEngineManager.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion
    }
}
