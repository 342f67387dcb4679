/*
 * Renders a frame by deferred shading in EndDraw. It first clears and fills a geometry buffer of
 * normal, depth and color targets through the object manager, then blends each submitted
 * directional and point light into a separate light target. It then mixes those targets into the
 * back buffer with the ambient intensity, overlays quarter-size views of the targets, and finally
 * draws queued shapes. The constructor builds the sub-managers in a fixed order, and ApplyOptions
 * and Reset reach every manager registered through AddManager. The DrawActor overloads resolve an
 * actor's model, cull each mesh and pass it to DrawNucleus, which calls SetParameters and issues
 * the draw calls. Mesh and triangle counters are zeroed at the start of EndDraw and raised by
 * these helpers.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace Nucleus.Rendering {
    /// <summary>
    /// A deferred renderer running on DX9 profile.
    /// </summary>
    public class IrisRenderManagerDeferredDX9 : IIrisRenderManager
    {
        /// <summary>
        /// Managers registered through AddManager, in registration order; ApplyOptions and Reset
        /// loop over this list, while the picking manager, shape drawer and render action are
        /// handled separately.
        /// </summary>
        protected List<IIrisManager> allManagers;
        protected GraphicsDevice device;
        /// <summary>
        /// Shared effect on which every clear, geometry, light and mix technique is selected;
        /// ApplyEffect gives each mesh its own clone of it.
        /// </summary>
        protected DeferredEffect deferredEffect;

        /// <summary>
        /// Last options passed to ApplyOptions; EndDraw reads ShadowQuality from it to choose
        /// between shadowed and plain light techniques.
        /// </summary>
        protected RenderingOptions currentOptions;

        protected Core core;

        protected NucleusModel sphere;

        /// <summary>
        /// meshesDrawn, meshesNotLoaded, meshesLooped and trianglesDrawn are zeroed at the start of
        /// EndDraw, while actorsNotLoaded is passed by reference to OnDemandManager.CheckActor.
        /// </summary>
        protected int meshesDrawn, meshesNotLoaded, meshesLooped, actorsNotLoaded, trianglesDrawn;

        protected RenderAction renderAction;
        protected ShapeDrawer shapeDrawer;

        protected ILightMappingManager lightMappingManager;
        protected IObjectManager objectManager;
        protected IRenderTargetManager renderTargetManager;
        protected IShadowManager shadowManager;
        protected ICuller cullingManager;
        protected IPostProcessorManager postProcessorManager;

        protected AmbientLight ambientLight;

        public event SetVoid SetScreenTarget;

        protected bool renderWireframe;

        protected RenderingEnvironment environment;

        protected OnDemandManager onDemandManager;

        protected PickingManager_Color pickingManager;

        protected RasterizerState wireframeState;

        /// <summary>
        /// True only from the GBuffer clear until the geometry pass ends; while it is set,
        /// SetParameters switches the geometry technique between skinned and static per actor, and
        /// afterwards the light techniques chosen in EndDraw are left alone.
        /// </summary>
        private bool renderingGBuffer;

        public int MeshesDrawn { get { return meshesDrawn; } }
        public int MeshesNotLoaded { get { return meshesNotLoaded; } }
        public int MeshesLooped { get { return meshesLooped; } }
        public int ActorsNotLoaded { get { return actorsNotLoaded; } }
        public int TrianglesDrawn { get { return trianglesDrawn; } }
        public RenderingType RenderingType { get { return RenderingType.DeferredDX9; } }
        public RenderAction RenderAction { get { return renderAction; } }
        public ShapeDrawer ShapeDrawer { get { return shapeDrawer; } }
        public ILightMappingManager LightMappingManager { get { return lightMappingManager; } }
        public IObjectManager ObjectManager { get { return objectManager; } }
        public IRenderTargetManager RenderTargetManager { get { return renderTargetManager; } }
        public IShadowManager ShadowManager { get { return shadowManager; } }
        public ICuller CullingManager { get { return cullingManager; } }
        public IPostProcessorManager PostProcessorManager { get {return postProcessorManager;}}
        public AmbientLight AmbientLight { get { return ambientLight; } }
        public bool RenderWireframe { 
            get { return renderWireframe; } 
            set { renderWireframe = value; } 
        }
        public RenderingEnvironment Environment { get { return environment; } set { environment = value; } }
        public OnDemandManager OnDemandManager { get { return onDemandManager; } }
        public PickingManager_Color PickingManager { get { return pickingManager; } }
        public RasterizerState WireframeState { get { return wireframeState; } }

        /// <summary>
        /// Order matters here: core must be read before device, every manager must be added before
        /// ApplyOptions(RenderingOptions.Medium) so each receives the starting options, and the
        /// effect is loaded from content before the first frame uses it.
        /// </summary>
        public IrisRenderManagerDeferredDX9() {
            MakeWireframeRasterizer();

            core = Core.Instance;

            allManagers = new List<IIrisManager>();

            device = core.GraphicsDevice;

            environment = new RenderingEnvironment();
            onDemandManager = new OnDemandManager();

            ambientLight = new AmbientLight();

            // Managers are added in this order, so ApplyOptions and Reset visit culling, render
            // target, light mapping, shadow, object and post-processor managers in turn.
            cullingManager = new DefaultCullingManager(this);
            AddManager(cullingManager);

            renderTargetManager = new DefaultRenderTargetManager();
            AddManager(renderTargetManager);

            lightMappingManager = new LightMappingManager(this);
            AddManager(lightMappingManager);

            shadowManager = new ShadowManagerForwardDX9(this);
            AddManager(shadowManager);

            objectManager = new ObjectManager(this);
            AddManager(objectManager);

            postProcessorManager = new PostProcessorManager();
            AddManager(postProcessorManager);

            renderAction = new RenderAction();

            pickingManager = new PickingManager_Color(this);

            shapeDrawer = new ShapeDrawer();

            // Loads the compiled shader asset "shaders\\DeferredEffect.3.0" through the core
            // content manager and wraps it.
            deferredEffect = new DeferredEffect(core.ContentManager.Load<Effect>("shaders\\DeferredEffect.3.0"));

            ApplyOptions(RenderingOptions.Medium);

            // A unit-diameter sphere with 16 subdivisions, scaled per point light to cover its range
            // when the light volume is drawn.
            sphere = NucleusModel.GenerateSphereMesh(1f, 16);
        }

        /// <summary>
        /// Creates a new state only when none exists or the old one was disposed, so Reset can call
        /// this every frame without replacing a live state.
        /// </summary>
        protected virtual void MakeWireframeRasterizer() {
            if (wireframeState == null || wireframeState.IsDisposed) {
                wireframeState = new RasterizerState();
                wireframeState.FillMode = FillMode.WireFrame;
                wireframeState.CullMode = CullMode.CullCounterClockwiseFace;
            }
        }

        /// <summary>
        /// Stores the options for EndDraw's shadow checks, then forwards them to every registered
        /// manager in registration order.
        /// </summary>
        public void ApplyOptions(RenderingOptions options) {
            currentOptions = options;
            for (int a = 0; a < allManagers.Count; a++) {
                allManagers[a].ApplyOptions(options);
            }
        }

        protected void AddManager(IIrisManager manager) {
            allManagers.Add(manager);
        }

        /// <summary>
        /// Anything that is not an ILight is ignored without error.
        /// </summary>
        public void SubmitLight(object light) {
            if (light is ILight)
                objectManager.SubmitLight((ILight)light);

        }

        public void RemoveLight(object light) {
            if (light is ILight)
                objectManager.RemoveLight((ILight)light);

        }

        /// <summary>
        /// Clears per-frame helpers first, then each registered manager, turns wireframe off and
        /// rebuilds the wireframe state if it was disposed.
        /// </summary>
        public void Reset() {
            
            shapeDrawer.Reset();
            renderAction.Reset();
            pickingManager.Reset();
            for (int a = 0; a < allManagers.Count; a++) {
                allManagers[a].Reset();
            }
            renderWireframe = false;

            MakeWireframeRasterizer();
        }

        /// <summary>
        /// Counters are zeroed before the camera check, so a frame with no 3D camera reports zero
        /// draws; RenderAction.EndDraw is still called to match the BeginDraw above.
        /// </summary>
        public void EndDraw() {
            this.RenderAction.BeginDraw();
            ICamera3D camera = core.CameraManager.Camera3D;
            meshesDrawn = 0; meshesNotLoaded = 0; meshesLooped = 0; trianglesDrawn = 0;
            if (camera == null) { this.RenderAction.EndDraw(); return; }
			
			// In editor mode, picking is drawn before any GBuffer target is bound.
			if (core.Editor) {
                PickingManager.Draw();
            }

            Matrix view = camera.View;
            Matrix projection = camera.Projection;
			
			Viewport viewport = device.Viewport;
			
			// Clear the GBuffer
			renderingGBuffer = true;
			// Clears all three GBuffer targets with a full-screen quad rather than device.Clear,
			// with depth testing off; depth is restored to Default before the geometry pass so
			// actors depth-test against each other.
			device.BlendState = BlendState.Opaque;
			device.RasterizerState = RasterizerState.CullCounterClockwise;
			GBuffer g = renderTargetManager.GetGBuffer();
			// The order binds normal, depth and color to render target slots 0, 1 and 2, which the
			// GBuffer techniques write to.
			device.SetRenderTargets(g.Normal, g.Depth, g.Color);
			device.DepthStencilState = DepthStencilState.None;
			deferredEffect.CurrentTechnique = deferredEffect.Tech_ClearGBuffer;
			deferredEffect.CurrentTechnique.Passes[0].Apply();
			Quad.DrawFullQuad();
			device.DepthStencilState = DepthStencilState.Default;
			
			// Make the GBUFFER
			deferredEffect.CurrentTechnique = deferredEffect.Tech_MakeGBuffer;
			deferredEffect.Projection = camera.Projection;
			deferredEffect.View = camera.View;
			this.ObjectManager.DrawAllActors(camera, deferredEffect, true);
			// Unbinding the targets here lets them be set as textures and sampled in the light and
			// mix passes.
			device.SetRenderTarget(null);
			
            // Setup data for applying gbuffer renders that do not have anything to do with textures
            deferredEffect.EyePosition = camera.Position;
            deferredEffect.FarPlane = camera.FarPlane;
            deferredEffect.FogColor = environment.FogColor;
            deferredEffect.FogEnabled = environment.FogEnabled;
            deferredEffect.FogEnd = environment.FogEnd;
            deferredEffect.FogStart = environment.FogStart;
            deferredEffect.HalfPixel = ViewportUtil.GetHalfPixel(viewport);
            deferredEffect.GBuffer = g;
            // The inverse of view times projection, in XNA's row-vector order, maps clip-space
            // positions back to world space.
            deferredEffect.InvertViewProjection = Matrix.Invert(camera.View * camera.Projection);

            // This really should'n need to be here, but for whatever reason it does!
			int b;
			// Sets all 16 sampler slots that a DX9 pixel shader can use to point sampling with
			// clamped addressing.
			for (b = 0; b < 16; b++) {
                device.SamplerStates[b] = SamplerState.PointClamp;
            }
			
			// Cleared before shadows and lights are drawn so SetParameters no longer replaces the
			// current technique.
			renderingGBuffer = false;
			
			// Shadows are computed after the GBuffer is built and before the light loop, which
			// selects shadowed techniques and calls SetDeferredParameters.
			this.ShadowManager.ComputeShadows(camera);
			
			// Time to draw the lights
			device.SetRenderTarget(g.Lights);
            // The light target starts transparent, and each light is alpha-blended onto it with
            // depth testing off, so lights accumulate regardless of scene depth.
            device.Clear(Color.Transparent);
			device.BlendState = BlendState.AlphaBlend;
			device.DepthStencilState = DepthStencilState.None;
			
			// Only DirectionalLight and PointLight instances are drawn in this loop; other ILight
			// types, such as AmbientLight, match neither branch and add nothing to the light
			// target.
			for (int a = 0; a < objectManager.Lights.Count; a++) {
				ILight l = objectManager.Lights[a];
				
				// Light properties
				deferredEffect.Intensity = l.Intensity;
				deferredEffect.Color = l.Color;
				
				if (l is DirectionalLight) {
					DirectionalLight d = (DirectionalLight)l;
					device.RasterizerState = RasterizerState.CullCounterClockwise;
					// The shadowed variant needs both a Shadowed light and ShadowQuality of at
					// least Medium; for example, a Shadowed light at Low quality uses
					// Tech_DirectionalLight.
					if (d.ShadowType == ShadowType.Shadowed && currentOptions.ShadowQuality >= RenderingQuality.Medium) {
						deferredEffect.CurrentTechnique = deferredEffect.Tech_DirectionalLightShadowed;
                        deferredEffect.VSMLightBleeding = d.VSMLightBleeding;
					} else {
						deferredEffect.CurrentTechnique = deferredEffect.Tech_DirectionalLight;
					}

                    // Shadow parameters and the direction must be set before Apply, because Apply
                    // commits the current parameter values for the quad draw.
                    shadowManager.SetDeferredParameters(l, deferredEffect);

					deferredEffect.LightDirection = d.Direction;
                    deferredEffect.LightRange = d.Range;
                    deferredEffect.CurrentTechnique.Passes[0].Apply();
                    // A directional light affects every pixel, so it is drawn as a full-screen
                    // quad instead of a volume.
                    Quad.DrawFullQuad();
					
				}
				else if (l is PointLight) {
					PointLight p = (PointLight)l;
					deferredEffect.LightPosition = p.Position;
					deferredEffect.LightRange = p.Range;
                    // The same quality rule applies as for directional lights: a Shadowed point
                    // light below Medium quality falls back to Tech_PointLight.
                    if (p.ShadowType == ShadowType.Shadowed && currentOptions.ShadowQuality >= RenderingQuality.Medium) {
                        deferredEffect.CurrentTechnique = deferredEffect.Tech_PointLightShadowed;
					} else {
						deferredEffect.CurrentTechnique = deferredEffect.Tech_PointLight;
					}
					
					//Draw a sphere for point light
					float distance = Vector3.Distance(camera.Position, p.Position);
					if (distance > p.Range) {
                        device.RasterizerState = RasterizerState.CullCounterClockwise;
					}
					else {
						device.RasterizerState = RasterizerState.CullClockwise;
					}

                    // The draw below passes a null actor, so SetParameters keeps the point-light
                    // technique chosen above, and DrawNucleus applies each of its passes over the
                    // scaled sphere.
                    shadowManager.SetDeferredParameters(l, deferredEffect);
					// The sphere has radius 0.5 and is scaled by Range*2, so its radius is the
					// light's range.
					DrawNucleus(null, camera, p, deferredEffect, sphere.Meshes[0], Matrix.CreateScale(p.Range * 2) * Matrix.CreateTranslation(p.Position));
				}
			}

            #region Lightmap Setup
            // Now draw the gbuffers to the final render target
            device.SetRenderTarget(null);
            // For some reason, have to do this
            device.RasterizerState = RasterizerState.CullCounterClockwise;

            // The mix pass writes opaquely to the back buffer, combining the GBuffer targets set
            // earlier with the light target.
            device.BlendState = BlendState.Opaque;
			device.DepthStencilState = DepthStencilState.Default;
			deferredEffect.CurrentTechnique = deferredEffect.Tech_MixGBuffer;

            // The light target was unbound by SetRenderTarget(null) just above, so it can now be
            // sampled.
            deferredEffect.GBuffer_Lights = g.Lights;

            // Only the ambient light's Intensity is passed to the mix pass.
            deferredEffect.Intensity = ambientLight.Intensity;

            deferredEffect.CurrentTechnique.Passes[0].Apply();
            Quad.DrawFullQuad();
            #endregion
			
			// Draw the GBuffer targets as a debug overlay
			IDrawer2D d2D = Core.Instance.RenderManager2D.Drawer;
			d2D.Begin();
			// Each tile is a quarter of the viewport on each axis; for example, at 1280x720 the
			// tiles are 320x180, with normal at (0,0), color at (320,0) and lights at (320,180).
			float per = 0.25f;
			Point dim = new Point((int)(viewport.Width * per), (int)(viewport.Height * per));
			// The cast throws InvalidCastException if the core debug manager is not a
			// DefaultDebugManager.
			NucleusFont font = ((DefaultDebugManager)Core.Instance.DebugManager).DefaultFont;
			d2D.Draw(g.Normal, new Rectangle(0, 0, dim.X, dim.Y), Color.White);
			d2D.Draw(g.Color, new Rectangle(dim.X, 0, dim.X, dim.Y), Color.White);
			d2D.Draw(g.Lights, new Rectangle(dim.X, dim.Y, dim.X, dim.Y), Color.White);

			d2D.DrawString(font, "Normal", new Vector2(0, 0), Color.White, 2, Color.Black, 1);
			d2D.DrawString(font, "Color", new Vector2(dim.X, 0), Color.White, 2, Color.Black, 1);
			d2D.DrawString(font, "Depth", new Vector2(0, dim.Y), Color.White, 2, Color.Black, 1);
			d2D.DrawString(font, "Lights", new Vector2(dim.X, dim.Y), Color.White, 2, Color.Black, 1);
			
			d2D.End();

            // Queued shapes are drawn last with the same camera, and RenderAction.EndDraw closes
            // the BeginDraw made at the start of the frame.
            ShapeDrawer.DrawEverything(camera);
            RenderAction.EndDraw();
		}

        /// <summary>
        /// View and projection are copied into locals because UpdateData takes them by reference; a
        /// null world leaves the world parameter untouched.
        /// </summary>
        public void UpdateSemanticEffect(SemanticEffect semantic, ICamera3D camera, Matrix? world) {
            Matrix v = camera.View;
            Matrix p = camera.Projection;
            semantic.UpdateData(world, ref v, ref p);
        }

        /// <summary>
        /// Writes the world matrix to effects exposing IEffectMatrices, handles skinning for
        /// actors, copies material values into effects exposing IMaterialEffect, and lets the
        /// shadow manager set its values last. A null actor skips the skinning step, and a null
        /// material skips the material copy. It returns true in every path.
        /// </summary>
        public bool SetParameters(IActor actor, Effect effect, ICamera3D Camera, ILight light, Matrix? world, RenderingMaterial mat, bool updatingMaterial) {
            /*
             * Set default values
             */
            if (world.HasValue && effect is IEffectMatrices) {
                IEffectMatrices e = (IEffectMatrices)effect;
                e.World = world.Value;
            }

            if (actor != null) {
                // For a skinned actor, its bone transforms go to deferredEffect.MatBones; during
                // the geometry pass, the technique also switches to the skinned variant.
                if (actor.Skinned) {
                    deferredEffect.MatBones = actor.SkinTransforms;
                    if (renderingGBuffer)
                        deferredEffect.CurrentTechnique = deferredEffect.Tech_MakeGBufferSkinned;
                }
                else {
                    // Resetting to the static technique matters after a skinned actor, because the
                    // technique on the shared effect would otherwise stay skinned.
                    if (renderingGBuffer)
                        deferredEffect.CurrentTechnique = deferredEffect.Tech_MakeGBuffer;
                }
            }

            if (mat != null && effect is IMaterialEffect) {
                IMaterialEffect e = (IMaterialEffect)effect;
                e.DiffuseTexture = mat.DiffuseTexture;
                e.DiffuseTextureEnabled = mat.DiffuseTextureEnabled;
                e.DiffuseColor = mat.DiffuseColor;
                e.LightMapEnabled = mat.LightMapTextureEnabled;
                e.LightMapTexture = mat.LightMapTexture;
                e.NormalMapTexture = mat.NormalMapTexture;
                e.NormalMapTextureEnabled = mat.NormalMapEnabled;
                e.SpecularIntensity = mat.SpecularIntensity;
                e.SpecularPower = mat.SpecularPower;
            }
			
			shadowManager.SetParameters(actor, light, effect);
			
            return true;
        }
        /// <summary>
        /// Both overloads hand model building to IrisUtil with the shared deferred effect, and the
        /// second also passes the supplied model data.
        /// </summary>
        public void MakeActorData(IActor actor) {
            IrisUtil.GetNucleusModel(actor, deferredEffect);
        }
        public void MakeActorData(IActor actor, NucleusModelData data) {
            IrisUtil.GetNucleusModel(actor, deferredEffect, data);
        }
		
		/// <summary>
		/// There are three outcomes: a cached model proceeds; a model built now by IrisUtil
		/// proceeds; if no model can be built, proceed is false, and a load-on-demand model actor
		/// is passed to OnDemandManager with the camera, which may update actorsNotLoaded.
		/// </summary>
		protected void GetNucleusModel(IActor actor, ICamera3D camera, out NucleusModel model, out bool proceed) {
			model = actor.NucleusModel;
            if (model == null) {
                model = IrisUtil.GetNucleusModel(actor, deferredEffect);
                if (model == null) {
                    proceed = false;
                    if (actor is IModelActor) {
                        IModelActor m = actor as IModelActor;
                        if (m.LoadOnDemand) {
                            OnDemandManager.CheckActor(m, CullingManager, camera, ref actorsNotLoaded);
                        }
                    }
                    return;
                }
                else {
                    proceed = true;
                    return;
                }
            }
            else {
                proceed = true;
            }
			
		}
		
		/// <summary>
		/// This works the same as the camera overload, but with a frustum, position and target in
		/// place of a camera for the on-demand check.
		/// </summary>
		protected void GetNucleusModel(IActor actor, BoundingFrustum frustum, ref Vector3 lightPosition, ref Vector3 lightTarget, out NucleusModel model, out bool proceed) {
			model = actor.NucleusModel;
            if (model == null) {
                model = IrisUtil.GetNucleusModel(actor, deferredEffect);
                if (model == null) {
                    proceed = false;
                    if (actor is IModelActor) {
                        IModelActor m = actor as IModelActor;
                        if (m.LoadOnDemand) {
                            OnDemandManager.CheckActor(m, CullingManager, ref lightPosition, ref lightTarget, frustum, ref actorsNotLoaded);
                        }
                    }
                    return;
                }
                else {
                    proceed = true;
                    return;
                }
            }
			else {
				proceed = true;
			}
		}
        /// <summary>
        /// Each mesh slot counts in meshesLooped. An empty slot goes to OnDemandManager.CheckMesh,
        /// which may update meshesNotLoaded, and each mesh that passes culling is drawn with its
        /// own effect and the world matrix that ShouldDraw returns.
        /// </summary>
        public void DrawActor(IActor actor, ICamera3D camera, ILight light) {
            NucleusModel model = null;
            bool proceed;
			GetNucleusModel(actor, camera, out model, out proceed);
            if (!proceed)
                return;
            for (int a = 0; a < model.Meshes.Length; a++) {
                NucleusModelMesh mesh = model.Meshes[a];
                meshesLooped++;
                if (mesh == null) {
                    OnDemandManager.CheckMesh(actor.World, model, a, camera,  CullingManager,ref meshesNotLoaded);
                    continue;
                }
                Matrix world;
                if (CullingManager.ShouldDraw(camera, mesh, actor, out world)) {
                    Effect usedEffect = mesh.Effect;
					DrawNucleus(actor, camera, light, usedEffect, mesh, world);
                }
            }
        }
        public void DrawActor(IActor actor, ICamera3D camera, ILight light, bool cull) {
            NucleusModel model;
			bool proceed;
			GetNucleusModel(actor, camera, out model, out proceed);
			if (!proceed)
				return;
            for (int a = 0; a < model.Meshes.Length; a++) {
                NucleusModelMesh mesh = model.Meshes[a];
                meshesLooped++;
                if (mesh == null) {
                    OnDemandManager.CheckMesh(actor.World, model, a, camera, CullingManager, ref meshesNotLoaded);
                    continue;
                }
                Matrix world;
                // ShouldDraw is evaluated before !cull, so it always runs and assigns world even
                // when culling is off; with cull false, every loaded mesh is drawn.
                if (CullingManager.ShouldDraw(camera, mesh, actor, out world) || !cull) {
                    Effect usedEffect = mesh.Effect;
					DrawNucleus(actor, camera, light, usedEffect, mesh, world);
                }
            }
        }

        /// <summary>
        /// The supplied effect replaces each mesh's own effect, no light is passed, and material
        /// values still come from each mesh.
        /// </summary>
        public void DrawActor(IActor actor, ICamera3D camera, Effect effect, bool cull) {
            NucleusModel model;
			bool proceed;
			GetNucleusModel(actor, camera, out model, out proceed);
			if (!proceed)
				return;
			
            for (int a = 0; a < model.Meshes.Length; a++) {
                NucleusModelMesh mesh = model.Meshes[a];
                meshesLooped++;
                if (mesh == null) {
                    OnDemandManager.CheckMesh(actor.World, model, a, camera, CullingManager, ref meshesNotLoaded);
                    continue;
                }
                Matrix world;
                if (CullingManager.ShouldDraw(camera, mesh, actor, out world) || !cull) {
					DrawNucleus(actor, camera, null, effect, mesh, world);
                }
            }
        }
        /// <summary>
        /// The material must not be null, because mat.Semantic is read for each drawn mesh. Its
        /// semantic is notified before each draw, and mat replaces the mesh material as the source
        /// of material values.
        /// </summary>
        public void DrawActor(IActor actor, ICamera3D camera, RenderingMaterial mat, bool cull) {
            NucleusModel model;
			bool proceed;
			GetNucleusModel(actor, camera, out model, out proceed);
			if (!proceed)
				return;
				
            for (int a = 0; a < model.Meshes.Length; a++) {
                NucleusModelMesh mesh = model.Meshes[a];
                meshesLooped++;
                if (mesh == null) {
                    OnDemandManager.CheckMesh(actor.World, model, a, camera, CullingManager, ref meshesNotLoaded);
                    continue;
                }
                Matrix world;
                if (CullingManager.ShouldDraw(camera, mesh, actor, out world) || !cull) {
                    if (mat.Semantic != null) {
                        mat.Semantic.DrawingActor(actor);
                    }
					DrawNucleus(actor, camera, null, mat.Effect, mesh, world, mat);
                }
            }
        }

        /// <summary>
        /// Empty mesh slots are skipped without an on-demand check or a meshesNotLoaded count, and
        /// culling uses the position, target and frustum in place of a camera.
        /// </summary>
        public void DrawActor(IActor actor, ref Vector3 CamPosition, ref Vector3 CamTarget, ILight light, BoundingFrustum frustum) {
            NucleusModel model;
			bool proceed;
			GetNucleusModel(actor, frustum, ref CamPosition, ref CamTarget, out model, out proceed);
			if (!proceed)
				return;

            for (int a = 0; a < model.Meshes.Length; a++) {
                NucleusModelMesh mesh = model.Meshes[a];
                meshesLooped++;
                if (mesh == null) {
                    continue;
                }
                Matrix world;
                if (CullingManager.ShouldDraw(CamPosition, CamTarget, frustum, mesh, actor, out world)) {
                        DrawNucleus(actor, null, light, mesh.Effect, mesh, world);
                }
            }
        }
		
        /// <summary>
        /// This is the frustum-based form with a caller-supplied effect; no camera or light reaches
        /// SetParameters.
        /// </summary>
        public void DrawActor(IActor actor, ref Vector3 CamPosition, ref Vector3 CamTarget, BoundingFrustum frustum, Effect effect) {
            NucleusModel model;
			bool proceed;
			GetNucleusModel(actor, frustum, ref CamPosition, ref CamTarget, out model, out proceed);
			if (!proceed)
				return;

            for (int a = 0; a < model.Meshes.Length; a++) {
                NucleusModelMesh mesh = model.Meshes[a];
                meshesLooped++;
                if (mesh == null) {
                    continue;
                }
                Matrix world;
                if (CullingManager.ShouldDraw(CamPosition, CamTarget, frustum, mesh, actor, out world)) {
					DrawNucleus(actor, null, null, effect, mesh, world);
                }
            }
        }
		
        /// <summary>
        /// A null effect draws and counts nothing. Counters rise once per mesh, not per pass; for
        /// example, a two-pass technique on a 100-triangle mesh draws 200 triangles but adds 100 to
        /// trianglesDrawn.
        /// </summary>
        protected void DrawNucleus(IActor actor, ICamera3D camera, ILight light, Effect effect, NucleusModelMesh mesh, Matrix world, RenderingMaterial customMat) {
            if (effect == null) { return; }
            bool success = SetParameters(actor, effect, camera, light, world, customMat, true);
            if (!success) { return; }

            device.Indices = mesh.IndexBuffer;
            device.SetVertexBuffer(mesh.VertexBuffer);

            meshesDrawn++; trianglesDrawn += mesh.PrimitiveCount;
            int passes = effect.CurrentTechnique.Passes.Count;
            for (int a = 0; a < passes; a++) {
                effect.CurrentTechnique.Passes[a].Apply();
                // A mesh without an index buffer is drawn as a plain triangle list from vertex 0.
                if (mesh.IndexBuffer == null) {
                    device.DrawPrimitives(PrimitiveType.TriangleList, 0, mesh.PrimitiveCount);
                }
                else {
                    // The arguments are base vertex VertexOffset, minimum index 0, NumVertices
                    // vertices, starting at StartIndex for PrimitiveCount triangles.
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, mesh.VertexOffset, 0, mesh.NumVertices, mesh.StartIndex, mesh.PrimitiveCount);
                }
            }
        }
		
        /// <summary>
        /// This is the same draw as the overload above, except that material values come from the
        /// mesh's own Material.
        /// </summary>
        protected void DrawNucleus(IActor actor, ICamera3D camera, ILight light, Effect effect, NucleusModelMesh mesh, Matrix world) {
            if (effect == null) { return; }
            bool success = SetParameters(actor, effect, camera, light, world, mesh.Material, true);
            if (!success) { return; }
            meshesDrawn++; trianglesDrawn += mesh.PrimitiveCount;
            device.Indices = mesh.IndexBuffer;
            device.SetVertexBuffer(mesh.VertexBuffer);

            int passes = effect.CurrentTechnique.Passes.Count;
            for (int a = 0; a < passes; a++) {
                effect.CurrentTechnique.Passes[a].Apply();
                if (mesh.IndexBuffer == null) {
                    device.DrawPrimitives(PrimitiveType.TriangleList, 0, mesh.PrimitiveCount);
                }
                else {
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, mesh.VertexOffset, 0, mesh.NumVertices, mesh.StartIndex, mesh.PrimitiveCount);
                }
            }
        }

		/// <summary>
		/// An actor is submitted only on a change into Visible; every other pair of states,
		/// including one that stays Visible, calls RemoveActor.
		/// </summary>
		public void SwitchStatus(IActor actor, ActorVisibility lastState, ActorVisibility current) {
			if (current == ActorVisibility.Visible && lastState != ActorVisibility.Visible) {
				ObjectManager.SubmitActor(actor);
			}
			else {
				ObjectManager.RemoveActor(actor);
			}
		}
		
		/// <summary>
		/// Each mesh gets its own clone so that its parameter values do not overwrite another
		/// mesh's, and its material is pointed at the same clone.
		/// </summary>
		public void ApplyEffect(NucleusModel model, NucleusModelMesh mesh) {
			mesh.Effect = this.deferredEffect.Clone();
            mesh.Material.Effect = mesh.Effect;
        }
		
		public void RemoveActor(IActor actor) {
			ObjectManager.RemoveActor(actor);
		}
		
		/// <summary>
		/// These hooks and Dispose have empty bodies; all frame work happens in the parameterless
		/// EndDraw.
		/// </summary>
		public void StartDraw() {
			
		}
		
		public void StartDraw(IControl control) {
		}
		
		public void EndDraw(IControl control) {
		}
		
		public void Dispose() {
			
		}
		
		
    }
}
