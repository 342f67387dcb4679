/*
 * Renders shadow maps for shadowed point, spot and directional lights, then binds those maps and
 * the light-space matrices to forward and deferred effects. ComputeShadows(camera) runs with
 * storeMaps set, so each light keeps its own ShadowData. ComputeShadows(light, camera) clears
 * storeMaps and reuses one shared map per light type, held in the cubicShadowData, spotShadowData
 * and directionalShadowData fields. While a DrawLight overload runs, it sets drawingLight,
 * drawingLightShadowMap and the view and projection fields. SetParameters reads those fields to
 * pick depth techniques, and outside a shadow pass it binds the finished maps. ApplyOptions sets
 * the map size and disposes every map, and the CheckLight methods rebuild them lazily on the next
 * draw.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Creates and manages the shadow rendering in the engine
    /// </summary>
    public class ShadowManagerForwardDX9 :  IShadowManager, IIrisManager
    {
        /// <summary>
        /// All shadows suppose a 90 degrees (PiOver2) view for a light view matrix
        /// </summary>
        public static readonly float ShadowAngle = MathHelper.PiOver2;


        /// <summary>
        /// Supplies the ObjectManager (lights and actor drawing), the CullingManager used to skip
        /// lights, and the RenderTargetManager that allocates every shadow target.
        /// </summary>
        public IIrisRenderManager RenderManager;
        /// <summary>
        /// Taken from Core.Instance once, in the constructor, so Core must be initialised before
        /// this manager is built.
        /// </summary>
        public GraphicsDevice GraphicsDevice;
        /// <summary>
        /// Used only when blurEnabled is set and the light has a non-zero BlurAmount; Reset
        /// replaces it if it has been disposed.
        /// </summary>
        public GaussianBlur Gaussian;


 
        /// <summary>
        /// One frustum object is reused for every light, cube face and cascade split. Its Matrix is
        /// overwritten before each DrawAllActors call, which receives it for culling.
        /// </summary>
        protected BoundingFrustum frustum;
        /// <summary>
        /// When this is Low, both ComputeShadows overloads return before rendering anything, and
        /// storeMaps keeps whatever value it had before.
        /// </summary>
        protected RenderingQuality shadowQuality;
        /// <summary>
        /// Edge length in texels for every cube, spot and directional map allocated in CheckLight.
        /// It stays at 512 until ApplyOptions changes it.
        /// </summary>
        protected int shadowMapSize = 512;
        /// <summary>
        /// Copied from RenderingOptions.ShadowMapBlur in ApplyOptions.
        /// </summary>
        protected bool blurEnabled;

        /// <summary>
        /// Is true if we are store all lights
        /// </summary>
        protected bool storeMaps;

        // Different kind of ShadowMaps
        protected ForwardCubicShadowData cubicShadowData;
        /// <summary>
        /// In store mode, DrawLight and the parameter methods point these fields at the current
        /// light's own ShadowData. In shared mode they own the single map of each type that
        /// CheckLight creates.
        /// </summary>
        protected ForwardDirectionalShadowData directionalShadowData;
        protected ForwardSpotShadowData spotShadowData;

        // Stats
        private int pointLightsCubics;
        /// <summary>
        /// Per-frame counters that StartDraw sets back to zero.
        /// </summary>
        private int pointLightsDualParabloid;
        private int spotLights;
        private int directionalLights;

        /// <summary>
        /// Matrices of the view being rendered right now: a cube face, the spot frustum or a
        /// cascade split. DrawLight writes them and SetParameters sends them to the depth
        /// techniques.
        /// </summary>
        protected Matrix projection;
        protected Matrix view;

        /// <summary>
        /// Set for each cube face in DrawLight(PointLight) and passed by name to the
        /// PointLightInvertX and PointLightInvertY shader parameters. The X faces and Z faces set
        /// X, and the Y faces set Y.
        /// </summary>
        protected bool pointLightInvertX;
        protected bool pointLightInvertY;

        /// <summary>
        /// The light whose shadow map is being rendered. SetParameters dispatches on it, not on its
        /// own light argument, during a shadow pass.
        /// </summary>
        protected ILight drawingLight;
        /// <summary>
        /// True only inside a DrawLight call. It switches SetParameters from binding finished maps
        /// to selecting depth-only techniques.
        /// </summary>
        protected bool drawingLightShadowMap;
        protected Vector3 lightPosition;

        /// <summary>
        /// Scratch arrays of eight corners reused on every call. BoundingFrustum.GetCorners writes
        /// the four near-plane corners into 0 to 3 and the four far-plane corners into 4 to 7.
        /// frustumCornersWS is reused later to hold the light-space corners of a split.
        /// </summary>
        private Vector3[] splitFrustumCornersVS = new Vector3[8];
        private Vector3[] frustumCornersVS = new Vector3[8];
        private Vector3[] frustumCornersWS = new Vector3[8];

        /// <summary>
        /// The frustum starts from an identity matrix only so that it exists; every DrawLight path
        /// assigns a real matrix before using it.
        /// </summary>
        public ShadowManagerForwardDX9(IIrisRenderManager manager)
        {
            this.RenderManager = manager;
            this.GraphicsDevice = Core.Instance.GraphicsDevice;
            this.frustum = new BoundingFrustum(Matrix.Identity);
            this.Gaussian = new GaussianBlur();            
        }
 
 

        #region IIrisManager Members

        /// <summary>
        /// Resets the per-frame light counters; no other state is touched.
        /// </summary>
        public void StartDraw()
        {
            pointLightsCubics = 0;
            pointLightsDualParabloid = 0;
            spotLights = 0;
            directionalLights = 0;
        }

        /// <summary>
        /// Nothing needs to be finished at the end of a frame.
        /// </summary>
        public void EndDraw()
        {                  
        }

        #endregion
        #region IShadowManager Members

        /// <summary>
        /// Per-light storage mode: walks every light in the ObjectManager and renders a map only
        /// for lights whose ShadowType is Shadowed and which the CullingManager accepts for the
        /// given camera.
        /// </summary>
        public void ComputeShadows(ICamera3D Camera)
        {
            // Low quality disables shadows entirely, so nothing is allocated or rendered.
            if (shadowQuality == RenderingQuality.Low)
            {
                return;
            }

            // Makes CheckLight, DrawLight and later SetParameters calls read and write each
            // light's own ShadowData, so every light keeps its map after this pass.
            storeMaps = true;
          
            var managers = RenderManager.ObjectManager;
            var cullers = RenderManager.CullingManager;

            // A light that is none of the three types, or is not Shadowed, or is culled, is
            // skipped, and its ShadowData is left as it was.
            for (int i = 0; i < managers.Lights.Count; i++)
            {
                var lightObj = managers.Lights[i];

                // The cast to the concrete type picks the matching DrawLight overload at compile
                // time; passing the ILight directly would not resolve to any overload.
                if (lightObj is PointLight)
                {
                    PointLight light = (PointLight)lightObj;
                    if (light.ShadowType == ShadowType.Shadowed)
                    {
                        if (cullers.ShouldDraw(Camera, lightObj))
                        {
                            DrawLight(light);
                        }
                    }
                }
                else if (lightObj is SpotLight)
                {
                    SpotLight light = (SpotLight)lightObj;
                    if (light.ShadowType == ShadowType.Shadowed)
                    {
                        if (cullers.ShouldDraw(Camera, lightObj))
                        {
                            DrawLight(light);
                        }
                    }
                }
                else if (lightObj is DirectionalLight)
                {
                    DirectionalLight light = (DirectionalLight)lightObj;
                    if (light.ShadowType == ShadowType.Shadowed)
                    {
                        if (cullers.ShouldDraw(Camera, lightObj))
                        {
                            DrawLight(light);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared mode: renders one light into the manager's single map for that light type. A
        /// later call for another light of the same type overwrites the map, so it must be consumed
        /// through SetParameters or SetDeferredParameters before then.
        /// </summary>
        public void ComputeShadows(ILight light, ICamera3D Camera)
        {
            if (shadowQuality == RenderingQuality.Low)
            {
                return;
            }

            // Cleared so that CheckLight allocates, and DrawLight renders into, the shared fields
            // rather than the light's ShadowData.
            storeMaps = false;
            var cullers = RenderManager.CullingManager;

            if (light is PointLight)
            {
                PointLight pointLight = (PointLight)light;
                if (pointLight.ShadowType == ShadowType.Shadowed)
                {
                    if (cullers.ShouldDraw(Camera, light))
                    {
                        DrawLight(pointLight);                        
                    }
                }
            }
            else if (light is SpotLight)
            {
                SpotLight spotLight = (SpotLight)light;
                if (spotLight.ShadowType == ShadowType.Shadowed)
                {
                    if (cullers.ShouldDraw(Camera, light))
                    {
                        DrawLight(spotLight);
                    }
                }
            }
            else if (light is DirectionalLight)
            {
                DirectionalLight directionalLight = (DirectionalLight)(light);
                if (directionalLight.ShadowType == ShadowType.Shadowed)
                {
                    if (cullers.ShouldDraw(Camera, light))
                    {
                        DrawLight(directionalLight);                        
                    }
                }
            }
         }

        /// <summary>
        /// Renders cascaded shadows of a directional light
        /// </summary>
        protected virtual void DrawLight(DirectionalLight light)
        {
            // The viewport is saved because each split below sets a smaller viewport; it is
            // restored at the end of the method.
            Viewport oldViewport = GraphicsDevice.Viewport;

            // From here until the end, or the NaN exit, SetParameters treats every actor draw as a
            // depth pass for this light.
            drawingLightShadowMap = true;
            drawingLight = light;

            // Makes sure a valid ForwardDirectionalShadowData exists, either on the light or in
            // the shared field, before it is dereferenced below.
            CheckLight(light);

            if (storeMaps)
            {
                // In store mode the shared field is pointed at the light's data, so the rest of
                // the method uses one variable in both modes.
                this.directionalShadowData = (ForwardDirectionalShadowData)light.ShadowData;
            }

            // These arrays belong to the shadow data. Writing splitLightProjections[i] below
            // stores each split projection directly in it for the lighting pass.
            Vector2[] splitLocations = directionalShadowData.Locations;
            float[] splitDistances = directionalShadowData.SplitDistances;
            Matrix[] splitLightProjections = directionalShadowData.Matrixes;

            // The frustum corners come from Core's active 3D camera; the Camera passed to
            // ComputeShadows is used only for culling.
            ICamera3D camera = Core.Instance.CameraManager.Camera3D;
            // World-space corners of the whole camera frustum: near plane in 0 to 3, far plane in
            // 4 to 7.
            camera.Frustum.GetCorners(frustumCornersWS);

            Matrix cameraView = camera.View;
            // Moved into camera view space so that CreateLightViewProjectionMatrix can slice them
            // along depth by scaling.
            Vector3.Transform(frustumCornersWS, ref cameraView, frustumCornersVS);

            Vector3 lightTarget;
            Vector3 lightPos;
            // First pass over the full depth range, 0.1 to FarPlane. Its matrices become the
            // light's overall View and Projection, and they are also used for split 0.
            CreateLightViewProjectionMatrix(-light.Direction, camera.FarPlane, camera, 0.1f,
                            camera.FarPlane, out view, out projection, out lightPos, out lightTarget);

      
            // A NaN in the view means the look-at could not be built. The method leaves before
            // anything is written to the light or the render target, and it clears the flag so
            // later draws are not treated as depth passes.
            if (float.IsNaN(this.view.M11))
            {
                drawingLightShadowMap = false;
                return;
            }


            // Stored on the light so the lighting pass, SetDeferredParameters and SetParameters
            // can read them after rendering finishes.
            light.LightPosition = lightPos;
            light.View = view;
            light.Projection = projection;
            // The range is twice the camera far plane, and the shaders receive it as LightRange.
            light.Range = camera.FarPlane * 2.0f;


            // Every split shares this one target and each split draws into its own viewport, so it
            // is cleared once, before the loop.
            GraphicsDevice.SetRenderTarget(directionalShadowData.Target);
            GraphicsDevice.Clear(Color.Transparent);

            // Render to texture the distances.
            // We use the same texture to render all splits to the scene. In the final techniques, we map and search the depth of
            // the shadow map in the correct index/location of the texture.
            for (int i = 0; i < splitLocations.Length; i++)
            {
                // Get the location of the split
                var location = splitLocations[i];

                // Compute the viewport size of the split
                var splitViewport = new Viewport((int)(location.X * directionalShadowData.LayerSize),
                                                 (int)(location.Y * directionalShadowData.LayerSize),
                                                 directionalShadowData.LayerSize,
                                                 directionalShadowData.LayerSize);
                // Split 0 keeps the full-range matrices from the earlier call. Each later split
                // builds matrices for its own depth slice, so SplitDistances must hold at least
                // one more entry than Locations.
                if (i > 0)
                {
                    // Distances are fractions measured from the far end. With FarPlane 1000,
                    // SplitDistances[1] = 0.75 and SplitDistances[2] = 0.5, split 1 covers depths
                    // 250 to 500.
                    float nearClipMin = (1.0f - splitDistances[i-0]) * camera.FarPlane;
                    float nearClipMax = (1.0f - splitDistances[i + 1]) * camera.FarPlane;

                    CreateLightViewProjectionMatrix(-light.Direction, camera.FarPlane, camera, nearClipMin,
                            nearClipMax, out view, out projection, out lightPos, out lightTarget);

                  // Submits the split frustum, in red, to the shape drawer; split 0 is drawn in
                  // blue below.
                  Core.Instance.RenderManager3D.ShapeDrawer.Submit(new BoundingFrustum(this.view * this.projection), Color.Red);
                }
                else
                {
                    // Split 0 writes the full-range matrices back to the light.
                    light.View = this.view;
                    light.Projection = this.projection;
                    Core.Instance.RenderManager3D.ShapeDrawer.Submit(new BoundingFrustum(this.view * this.projection), Color.Blue);                
                }

                // The culling frustum for this split, so DrawAllActors can skip actors outside it.
                frustum.Matrix = view * projection;

                // Store the projection to make the final computations and send the results
                // to the main technique. Note that the order are the same
                // Use the same location than the render so in the main pass all the index have the same mapping
                splitLightProjections[i] = projection;

                // Compute the viewport
                GraphicsDevice.Viewport = splitViewport;              

                // Render a split
                RenderManager.ObjectManager.DrawAllActors(ref lightPos, ref lightTarget, light, frustum);
            }

            // The target is unbound before blurring because the blur reads it as a texture.
            GraphicsDevice.SetRenderTarget(null);
         
            // Blur
            if (blurEnabled && light.BlurAmount != 0.0f)
            {
                // The map is blurred through BlurTarget and the result goes back into Target.
                Gaussian.BlurAmount = light.BlurAmount;
                Gaussian.BlurTexture(directionalShadowData.BlurTarget, directionalShadowData.Target);
            }

            // The flag is cleared before the viewport is restored, so normal drawing after this is
            // not treated as a depth pass.
            drawingLightShadowMap = false;
            GraphicsDevice.Viewport = oldViewport;
        }
         
        /// <summary>
        /// Builds an orthographic light view and projection that enclose the slice of the camera
        /// frustum between minZ and maxZ. It also returns the light position and target used for
        /// drawing.
        /// </summary>
        private void CreateLightViewProjectionMatrix(Vector3 lightDir, float farPlane,
                                                    ICamera3D camera,
                                                    float minZ, float maxZ,
                                                    out Matrix lview, out Matrix lprojection,
                                                    out Vector3 lightPos, out Vector3 lightTarget)
        {
            // Matrix with that will rotate in the direction of the light
            Matrix lightRotation;
            int i;

            // View-space points scale linearly with depth along rays from the eye, so scaling a
            // far corner by minZ / FarPlane gives a corner at depth minZ. For example, with minZ
            // 250 and FarPlane 1000, a corner at depth -1000 moves to -250. Both the near and far
            // slice corners are built from the far corners in slots 4 to 7.
            for(i=0;i<4;i++)
            {
                splitFrustumCornersVS[i] = frustumCornersVS[i + 4] * (minZ / camera.FarPlane);
            }

            // The far side of the slice uses the same far corners scaled by maxZ / FarPlane.
            for(i=4;i<8;i++)
            {
                splitFrustumCornersVS[i] = frustumCornersVS[i] * (maxZ / camera.FarPlane);
            }

            Vector3 cameraDir = Vector3Util.Direction(camera.Position, camera.Target);

            // The slice corners are carried out of view space by the camera's WorldMatrix when the
            // camera is an IWorldCamera; otherwise the identity leaves them as they are.
            Matrix world = Matrix.Identity;

            if (camera is IWorldCamera)
            {
                world = ((IWorldCamera)camera).WorldMatrix;
            }

            // World space corners
            Vector3.Transform(splitFrustumCornersVS, ref world, frustumCornersWS);

            // The camera's up vector is reused for the light. The rotation built next is a look-at
            // from the origin along light.Direction, because the caller passes lightDir as
            // -light.Direction; it carries no translation.
            Vector3 up = camera.Up;

            // Camera matrix
            lightRotation = Matrix.CreateLookAt(Vector3.Zero,  -lightDir, up);

            // The corners are rotated into light space so that an axis-aligned box around them
            // matches the light's orthographic volume.
            for (i = 0; i < frustumCornersWS.Length; i++)
            {
                frustumCornersWS[i] = Vector3.Transform(frustumCornersWS[i], lightRotation);
            }

            // Find the smallest box around the points
            BoundingBox lightBox = BoundingBox.CreateFromPoints(frustumCornersWS);

            BoundingBox splitBox = BoundingBox.CreateFromPoints(splitFrustumCornersVS);

            // The position and the target of the light are the centre of the box,
            // you can change the 0.5f scalar to reduce the shadows.
            Vector3 dimensions = lightBox.Max - lightBox.Min;

            // A flat box would give a zero-width or zero-height projection. If any axis is zero,
            // all three dimensions become 1.
            if (dimensions.X == 0 || dimensions.Y == 0 || dimensions.Z == 0)
            {
                dimensions = Vector3.One;
            }

            // The light sits at the box centre in X and Y.
            Vector3 halfDimensions = dimensions * 0.5f;
            lightPos = lightBox.Min + halfDimensions;
            // The light is then moved onto the box face with the smallest light-space Z, before
            // being rotated back to world space.
            lightPos.Z = lightBox.Min.Z;

            // Transform back to world space.
            lightPos = Vector3.Transform(lightPos, Matrix.Invert(lightRotation));

            // Make the light face forward and create the view and projection matrices.
            lightTarget = lightPos - lightDir;
            // lightTarget is one unit along light.Direction from lightPos, since lightDir is the
            // negated direction.
            lview = Matrix.CreateLookAt(lightPos, lightTarget, up);
            // The width and height equal the box extents. The near plane at minus twice the box
            // depth keeps casters behind lightPos in the map. For example, a 40 x 30 x 60 box
            // gives a 40 x 30 volume from -120 to FarPlane.
            lprojection = Matrix.CreateOrthographic(dimensions.X,
                                                            dimensions.Y,
                                                            -dimensions.Z * 2.0f,
                                                            camera.FarPlane);
        }

        /// <summary>
        /// Renders shadows of a spot light
        /// </summary>
        protected virtual void DrawLight(SpotLight light)
        {
            // Marks a depth pass for this light, so SetParameters selects the spot depth
            // techniques while actors are drawn.
            this.drawingLightShadowMap = true;
            this.drawingLight = light;

            // Ensures valid spot shadow data exists on the light (store mode) or in the shared
            // field (shared mode).
            CheckLight(light);

            if (storeMaps)
            {
                // In store mode the shared field is pointed at the light's data, so both modes use
                // spotShadowData.
                spotShadowData = (ForwardSpotShadowData)light.ShadowData;
            }

            // Opaque blending and the default depth test are set so that only the nearest depth
            // survives in the cleared map.
            GraphicsDevice.SetRenderTarget(spotShadowData.ShadowTarget);
            GraphicsDevice.Clear(Color.Transparent);                 
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // Get the direction
            Vector3 position = light.Position;
            // The target point is one unit from the light along its direction.
            Vector3 target = light.Position + light.Direction;


            Vector3 up;
		    // The up vector is the cross product of the view direction and the target point. When
		    // that cross product is zero, a fallback is chosen instead.
		    Vector3 right = Vector3Util.Direction (position, target);

		    // If the light is pointing down we use forward for Up vector
		    up = Vector3.Cross (right, target);

		    // A zero cross product means the two vectors are parallel and cannot give an up
		    // vector.
		    if (up == Vector3.Zero) {
			    // A nearly vertical direction cannot use Vector3.Up, so -Z is used instead. For
			    // example, a direction of (0, -1, 0) has |Y| = 1 > 0.99 and gets (0, 0, -1).
			    if (Math.Abs(right.Y) > 0.99f) {
				    up = new Vector3(0,0,-1);
			    } else {
				    up = Vector3.Up;
			    }
		    } else {
			    // Normalised so that the look-at receives a unit up vector.
			    up.Normalize();
		    }

            // Save the up vector in the light object to use
            // it later in other computation.
            light.Up = up;

            // Create the projection matrix
            Matrix.CreatePerspectiveFieldOfView(ShadowAngle, 1, 0.1f, light.Range, out projection);
            // The square 90-degree perspective reaches from 0.1 to the light's range.
            Matrix.CreateLookAt(ref position, ref target, ref up, out view);

            // The culling frustum for DrawAllActors matches the light's view.
            this.frustum.Matrix = view * projection; 

            // Store in the light
            light.View = view;
            light.Projection = projection;

            // Actors are drawn into ShadowTarget, with position and target passed for the depth
            // shaders.
            RenderManager.ObjectManager.DrawAllActors(ref position, ref target, light, frustum);

            // Unbound before blurring so the map can be read as a texture.
            GraphicsDevice.SetRenderTarget(null);

            // Reset the frustum matrix
            this.frustum.Matrix = light.View * light.Projection;
        

            // Blur
            if (blurEnabled && light.BlurAmount != 0.0f)
            {
                // Blurs through BlurTarget and writes the result back into ShadowTarget.
                Gaussian.BlurAmount = light.BlurAmount;
                Gaussian.BlurTexture(spotShadowData.BlurTarget, spotShadowData.ShadowTarget);
            }

            // Leaves no render target bound after the blur.
            GraphicsDevice.SetRenderTarget(null);

            // Ends the depth pass; later actor draws are treated as lighting draws.
            drawingLightShadowMap = false;
        }

        /// <summary>
        /// Shadow mapping for point lights
        /// </summary>
        protected virtual void DrawLight(PointLight light)
        {
            // Only the Cubic technique renders anything. For any other technique, the flag is
            // still raised and cleared, and CheckLight allocates nothing.
            this.drawingLightShadowMap = true;

            // Creates the cube map for Cubic lights if none is valid, on the light or in the
            // shared field.
            CheckLight(light);

            Vector3 position = light.Position;

            // drawingLight is assigned inside the face loop, so for non-Cubic techniques it keeps
            // the previous light.
            PointLightShadowMapTechnique techniqueType = light.ShadowTechnique;

            switch (techniqueType)
            {
                    // Standard cube mapping
                case PointLightShadowMapTechnique.Cubic:

                    // Cube map goes 90 degree around the equator
                    Matrix.CreatePerspectiveFieldOfView(ShadowAngle, 1, 0.1f, light.Range, out projection);

                    // Use the same render type
                    if (storeMaps)
                    {
                        cubicShadowData = (ForwardCubicShadowData)light.ShadowData;
                    }

                    // The loop index 0 to 5 is cast to CubeMapFace, so each of the six faces is
                    // rendered once into its own cube face.
                    for (int i = 0; i < 6; i++)
                    {
                        CubeMapFace face = (CubeMapFace)i;

                        // Set the offscreen buffer for render, save old buffer
                        RenderTargetCube target = cubicShadowData.RenderTarget;
                        // Each face is bound and cleared on its own before its actors are drawn.
                        GraphicsDevice.SetRenderTarget(target, face);
                        GraphicsDevice.Clear(Color.Transparent);

                        Vector3 targetVector;
                        Vector3 upVector;
                        // Each face looks from the light position one unit along its axis. The Y
                        // faces use a Z up vector, because Y would be parallel to the look
                        // direction.
                        switch (face)
                        {
                                // Look at to side
                            case CubeMapFace.NegativeX:
                                // Side and forward faces set the X inversion flag, and the shader
                                // reads it when sampling or writing this face.
                                targetVector = light.Position + new Vector3(-1, 0, 0);
                                upVector = Vector3.Up;
                                Matrix.CreateLookAt(ref position, ref targetVector, ref upVector, out view);
                                this.pointLightInvertX = true;
                                this.pointLightInvertY = false;
                                break;

                                // Look at down
                            case CubeMapFace.NegativeY:
                                // Looking straight down, so the up vector is -Z instead of Y; the
                                // Y inversion flag is set for this face.
                                targetVector = light.Position + new Vector3(0, -1, 0);
                                // Cannot parallel the up vector, I swap y and z to make down vector
                                // are the same as positiveZ, then all values are inside the shadowmap.
                                upVector = new Vector3(0, 0, -1);
                                Matrix.CreateLookAt(ref position, ref targetVector, ref upVector, out view);
                                this.pointLightInvertX = false;
                                this.pointLightInvertY = true;
                                break;

                                // Look at forward
                            case CubeMapFace.NegativeZ:
                                targetVector = light.Position + new Vector3(0, 0, -1);
                                upVector = new Vector3(0, 1, 0);
                                Matrix.CreateLookAt(ref position, ref targetVector, ref upVector, out view);
                                this.pointLightInvertX = true;
                                this.pointLightInvertY = false;
                                break;

                                // Look at back
                            case CubeMapFace.PositiveX:
                                targetVector = light.Position + new Vector3(1, 0, 0);
                                upVector = new Vector3(0, 1, 0);
                                Matrix.CreateLookAt(ref position, ref targetVector, ref upVector, out view);
                                this.pointLightInvertX = true;
                                this.pointLightInvertY = false;
                                break;

                                // Look at up
                            case CubeMapFace.PositiveY:
                                // Looking straight up, with +Z as the up vector and the Y
                                // inversion flag set.
                                targetVector = light.Position + new Vector3(0, 1, 0);
                                view = Matrix.CreateLookAt(light.Position, targetVector, new Vector3(0, 0, 1));
                                upVector = new Vector3(0, 0, 1);
                                Matrix.CreateLookAt(ref position, ref targetVector, ref upVector, out view);
                                this.pointLightInvertX = false;
                                this.pointLightInvertY = true;
                                break;

                                // Look at right
                            case CubeMapFace.PositiveZ:
                                targetVector = light.Position + new Vector3(0, 0, 1);
                                upVector = new Vector3(0, 1, 0);
                                Matrix.CreateLookAt(ref position, ref targetVector, ref upVector, out view);
                                this.pointLightInvertX = true;
                                this.pointLightInvertY = false;
                                break;

                            // Every value from 0 to 5 matches one of the cases above.
                            default:
                                targetVector = Vector3.Zero;
                                break;
                        }
                        // Assigned for each face so SetParameters sees this point light while its
                        // actors are drawn.
                        this.drawingLight = light;

                        // Each face gets its own culling frustum from that face's view and the
                        // shared projection.
                        this.frustum.Matrix = view * projection;

                        // The face's target point is passed so the depth shaders receive the look
                        // direction for this face.
                        RenderManager.ObjectManager.DrawAllActors(ref position, ref targetVector, light, frustum);

                        // Unbinds the cube face so the next face, or normal drawing, starts from
                        // the back buffer.
                        GraphicsDevice.SetRenderTarget(null);
                    }
                    break;
            }

            // Ends the depth pass.
            drawingLightShadowMap = false;
        }

        /// <summary>
        /// Binds shadow maps and light data to a deferred effect for the lighting pass. The data
        /// comes from the light's ShadowData when storeMaps is set, and from the shared field
        /// otherwise. A light that is not Shadowed leaves fx untouched.
        /// </summary>
        public void SetDeferredParameters(ILight light, DeferredEffect fx)
        {
            if (light is PointLight)
            {
                PointLight pointLight = (PointLight)light;

                if (pointLight.ShadowType != ShadowType.Shadowed)
                {
                    return;
                }

                PointLightShadowMapTechnique type = pointLight.ShadowTechnique;

                // Only cube-mapped point lights have a map to bind.
                if (type == PointLightShadowMapTechnique.Cubic)
                {
                    // The shared field is pointed at the light's data first, so the validity check
                    // below applies in either mode.
                    if (this.storeMaps)
                    {
                        cubicShadowData = (ForwardCubicShadowData)pointLight.ShadowData;
                    }

                    // Missing or invalid data leaves the effect's cube map as it was.
                    if (this.cubicShadowData != null && cubicShadowData.IsValid)
                    {
                        RenderTargetCube cubeMap = cubicShadowData.RenderTarget;
                        fx.CubeMapShadow = cubeMap;
                    }                    
                }
            }
            else if (light is SpotLight)
            {
                SpotLight spotLight = (SpotLight)(light);

                if (spotLight.ShadowType != ShadowType.Shadowed)
                {
                    return;
                }

                if (storeMaps)
                {
                    spotShadowData = (ForwardSpotShadowData)spotLight.ShadowData;
                }

               

                // Cone, position and bleeding values are sent even when no valid map exists; only
                // the matrices and texture depend on the map.
                fx.VSMLightBleeding = spotLight.VSMLightBleeding;
                fx.LightPosition = spotLight.Position;
                fx.LightDirection = spotLight.Direction;
                fx.SpotInnerCone = spotLight.InnerCone;
                fx.SpotOuterCone = spotLight.OuterCone;

                // The View and Projection were stored on the light by DrawLight(SpotLight).
                if (this.spotShadowData != null && this.spotShadowData.IsValid)
                {                    
                    fx.LightView = spotLight.View;
                    fx.LightProjection = spotLight.Projection;
                    fx.ShadowMapTexture = spotShadowData.ShadowTarget;
                }
            }
            else if (light is DirectionalLight)
            {
                DirectionalLight directionalLight = (DirectionalLight)(light);

                if (directionalLight.ShadowType != ShadowType.Shadowed)
                {
                    return;
                }

                if (storeMaps)
                {
                    this.directionalShadowData = (ForwardDirectionalShadowData)directionalLight.ShadowData;
                }

                // The texture is bound whenever valid data exists, even if the light's view is
                // NaN.
                if (this.directionalShadowData != null && directionalShadowData.IsValid)
                {
                    fx.ShadowMapTexture = directionalShadowData.Target;

                    // Matrices and cascade arrays are sent only when the light's stored View holds
                    // numbers.
                    if (!float.IsNaN(directionalLight.View.M11))
                    {
                        fx.LightView = directionalLight.View;
                        fx.LightProjection = directionalLight.Projection;
                        fx.SplitsLocations = directionalShadowData.Locations;
                        fx.SplitLightProjections = directionalShadowData.Matrixes;
                        fx.SplitDistances = directionalShadowData.SplitDistances;
                        fx.Splits = directionalShadowData.Layers;
                    }

                    // Range and LightPosition were stored on the light by
                    // DrawLight(DirectionalLight).
                    fx.LightRange = directionalLight.Range;
                    fx.LightPosition = directionalLight.LightPosition;
                    fx.VSMLightBleeding = directionalLight.VSMLightBleeding;


                }


                
            }
        }

        /// <summary>
        /// Has two roles. During a shadow pass, when drawingLightShadowMap is set and the actor is
        /// not null, it picks a depth technique and sends this manager's current view and
        /// projection. Otherwise, for a ForwardEffect only, it binds the finished map of the light
        /// argument as SetDeferredParameters does.
        /// </summary>
        public void SetParameters(IActor actor, ILight light, Effect effect)
        {
            // A deferred effect is touched only during a shadow pass; its lighting parameters come
            // from SetDeferredParameters.
            if (effect is DeferredEffect)
            {
                DeferredEffect defferedEffect = (DeferredEffect)effect;

                // A null actor is skipped because the branches below read its skinning data.
                if (drawingLightShadowMap && actor != null)
                {
                    if (drawingLight is PointLight)
                    {
                        PointLight pointLight = (PointLight)drawingLight;

                        // These are the matrices of the cube face being rendered, set by
                        // DrawLight(PointLight).
                        defferedEffect.View = view;
                        defferedEffect.Projection = projection;
                        defferedEffect.LightPosition = pointLight.Position;
                        defferedEffect.LightRange = pointLight.Range;
                        // The inversion flags are set by parameter name because they have no typed
                        // property.
                        defferedEffect.Parameters["PointLightInvertX"].SetValue(pointLightInvertX);
                        defferedEffect.Parameters["PointLightInvertY"].SetValue(pointLightInvertY);


                        // Skinned actors also receive their bone transforms, and their depth
                        // technique variant applies them.
                        if (actor.Skinned)
                        {
 
                            defferedEffect.MatBones = actor.SkinTransforms;
                            defferedEffect.CurrentTechnique = defferedEffect.Tech_DepthPointLightSkinned;
                        }
                        else
                        {
                            defferedEffect.CurrentTechnique = defferedEffect.Tech_DepthPointLight;
                        }
                    }
                    else if (drawingLight is SpotLight)
                    {
                        SpotLight spotLight = (SpotLight)drawingLight;

                        // Transformation
                        defferedEffect.View = view;
                        defferedEffect.Projection = projection;


                        // Inform range to the shader
                        defferedEffect.LightRange = spotLight.Range;

                        // Also inform the light position
                        defferedEffect.LightPosition = spotLight.Position;

                        // Skinned or not
                        if (actor.Skinned)
                        {

                            defferedEffect.MatBones = actor.SkinTransforms;
                            defferedEffect.CurrentTechnique = defferedEffect.Tech_DepthSkinned;
                        }
                        else
                        {
                            defferedEffect.CurrentTechnique = defferedEffect.Tech_Depth;
                        }
                    }
                    else if (drawingLight is DirectionalLight)
                    {
                        DirectionalLight directionalLight = (DirectionalLight)drawingLight;


                        // Transformation
                        defferedEffect.View = view;
                        defferedEffect.Projection = projection;


                        // Tell the position of the light
                        defferedEffect.LightPosition = directionalLight.LightPosition;
                        // Inform the range to the shader
                        defferedEffect.LightRange = directionalLight.Range;


                        // Skinned or not
                        if (actor.Skinned)
                        {

                            defferedEffect.MatBones = actor.SkinTransforms;
                            defferedEffect.CurrentTechnique = defferedEffect.Tech_DepthSkinned;
                        }
                        else
                        {
                            // A non-skinned directional caster uses the technique named
                            // DepthDirectional, while a skinned one shares Tech_DepthSkinned with
                            // spot lights.
                            defferedEffect.CurrentTechnique = defferedEffect.Techniques["DepthDirectional"];
                        }
                    }
                }
            }

            // Checked separately from the deferred branch, so a forward effect follows the same
            // depth-pass rules and then has a map-binding path.
            if (effect is ForwardEffect)
            {
                ForwardEffect forwardEffect = (ForwardEffect)effect;

                // During a shadow pass, each branch returns after configuring the depth technique.
                // A null actor, or a drawingLight of none of the three types, falls through with
                // nothing set.
                if (drawingLightShadowMap)
                {
                    // Using depth rendering
                    if (actor != null)
                    {

                        if (drawingLight is PointLight)
                        {
                            PointLight pointLight = (PointLight)drawingLight;

                            forwardEffect.View = view;
                            forwardEffect.Projection = projection;
                            forwardEffect.LightPosition = pointLight.Position;
                            forwardEffect.LightRange = pointLight.Range;
                            forwardEffect.Parameters["PointLightInvertX"].SetValue(pointLightInvertX);
                            forwardEffect.Parameters["PointLightInvertY"].SetValue(pointLightInvertY);

                            if (actor.Skinned)
                            {

                                forwardEffect.MatBones = actor.SkinTransforms;
                                forwardEffect.CurrentTechnique = forwardEffect.Tech_DepthPointLightSkinned;
                            }
                            else
                            {
                                forwardEffect.CurrentTechnique = forwardEffect.Tech_DepthPointLight;
                            }

                            // The return stops any map binding for this draw.
                            return;
                        }
                        else if (drawingLight is SpotLight)
                        {
                            SpotLight spotLight = (SpotLight)drawingLight;

                            // Transformation
                            forwardEffect.View = view;
                            forwardEffect.Projection = projection;


                            // Inform range to the shader
                            forwardEffect.LightRange = spotLight.Range;

                            // Also inform the light position
                            forwardEffect.LightPosition = spotLight.Position;

                            // Skinned or not
                            if (actor.Skinned)
                            {

                                forwardEffect.MatBones = actor.SkinTransforms;
                                forwardEffect.CurrentTechnique = forwardEffect.Tech_DepthSkinned;
                            }
                            else
                            {
                                forwardEffect.CurrentTechnique = forwardEffect.Tech_Depth;
                            }

                            return;
                        }
                        else if (drawingLight is DirectionalLight)
                        {
                            DirectionalLight directionalLight = (DirectionalLight)drawingLight;


                            // Transformation
                            forwardEffect.View = view;
                            forwardEffect.Projection = projection;


                            // Tell the position of the light
                            forwardEffect.LightPosition = directionalLight.LightPosition;
                            // Inform range to the shader
                            forwardEffect.LightRange = directionalLight.Range;


                            // Skinned or not
                            if (actor.Skinned)
                            {

                                forwardEffect.MatBones = actor.SkinTransforms;
                                forwardEffect.CurrentTechnique = forwardEffect.Tech_DepthSkinned;
                            }
                            else
                            {
                                forwardEffect.CurrentTechnique = forwardEffect.Techniques["DepthDirectional"];
                            }

                            return;
                        }                    
                    }
                }
                else
                {
                    // Outside a shadow pass, the light argument is used instead of drawingLight,
                    // and the finished map is bound for lighting.
                    if (light is PointLight)
                    {
                        PointLight pointLight = (PointLight)light;

                        if (pointLight.ShadowType != ShadowType.Shadowed)
                        {
                            return;
                        }

                        PointLightShadowMapTechnique type = pointLight.ShadowTechnique;

                        if (type == PointLightShadowMapTechnique.Cubic)
                        {
                            // In store mode the shared field is pointed at the light's own cube
                            // data before the validity check.
                            if (this.storeMaps)
                            {
                                cubicShadowData = (ForwardCubicShadowData)pointLight.ShadowData;
                            }

                            // Missing or invalid data leaves the effect's cube map as it was.
                            if (cubicShadowData != null && cubicShadowData.IsValid)
                            {
                                RenderTargetCube cubeMap = cubicShadowData.RenderTarget;
                                forwardEffect.CubeMapShadow = cubeMap;
                            }

                            return;
                        }
                    }
                    else if (light is SpotLight)
                    {
                        SpotLight spotLight = (SpotLight)(light);

                        if (spotLight.ShadowType != ShadowType.Shadowed)
                        {
                            return;
                        }

                        if (storeMaps)
                        {
                            spotShadowData = (ForwardSpotShadowData)spotLight.ShadowData;
                        }

                        
                        // Cone, position and bleeding values are sent even without a valid map.
                        forwardEffect.VSMLightBleeding = spotLight.VSMLightBleeding;
                        forwardEffect.LightPosition = spotLight.Position;
                        forwardEffect.LightDirection = spotLight.Direction;
                        forwardEffect.SpotInnerCone = spotLight.InnerCone;
                        forwardEffect.SpotOuterCone = spotLight.OuterCone;

                        // The matrices and texture are bound only when valid spot data exists.
                        if (spotShadowData != null && this.spotShadowData.IsValid)
                        {
                            forwardEffect.LightView = spotLight.View;
                            forwardEffect.LightProjection = spotLight.Projection;
                            forwardEffect.ShadowMapTexture = spotShadowData.ShadowTarget;
                        }

                        return;
                    }
                    else if (light is DirectionalLight)
                    {
                        DirectionalLight directionalLight = (DirectionalLight)(light);

                        if (directionalLight.ShadowType != ShadowType.Shadowed)
                        {
                            return;
                        }

                        if (storeMaps)
                        {
                            this.directionalShadowData = (ForwardDirectionalShadowData)directionalLight.ShadowData;
                        }

                        // Follows the same rules as the deferred path: the texture needs valid
                        // data, and the matrices and cascade arrays also need a non-NaN stored
                        // View.
                        if (this.directionalShadowData != null && directionalShadowData.IsValid)
                        {
                            forwardEffect.ShadowMapTexture = directionalShadowData.Target;

                            if (!float.IsNaN(directionalLight.View.M11))
                            {
                                forwardEffect.LightView = directionalLight.View;
                                forwardEffect.LightProjection = directionalLight.Projection;
                                forwardEffect.SplitsLocations = directionalShadowData.Locations;
                                forwardEffect.SplitLightProjections = directionalShadowData.Matrixes;
                                forwardEffect.SplitDistances = directionalShadowData.SplitDistances;
                                forwardEffect.Splits = directionalShadowData.Layers;
                            }

                            forwardEffect.LightRange = directionalLight.Range;
                            forwardEffect.LightPosition = directionalLight.LightPosition;
                            forwardEffect.VSMLightBleeding = directionalLight.VSMLightBleeding;

                        }

                       
                        return;
                    }
                }
            }
        }

        #endregion

        #region Check functions

        /// <summary>
        /// Store mode replaces the light's data when it is missing, of the wrong type or invalid. A
        /// null ShadowData counts as the wrong type, because a null reference is never an instance
        /// of ForwardDirectionalShadowData.
        /// </summary>
        private void CheckLight(DirectionalLight light)
        {
            if (storeMaps)
            {
                if (!(light.ShadowData is ForwardDirectionalShadowData) ||
                    (light.ShadowData != null && !light.ShadowData.IsValid))
                {
                    // The old data is disposed first so its render targets are released before the
                    // new one is allocated.
                    if (light.ShadowData != null)
                    {
                        light.ShadowData.Dispose();
                    }

                    // The light gets as many layers as its ShadowLayers setting, each of
                    // shadowMapSize.
                    light.ShadowData = new ForwardDirectionalShadowData(light.ShadowLayers, shadowMapSize);
                }
            }
            else
            {
                // Create shadow data if it's not present
                if (directionalShadowData == null || !directionalShadowData.IsValid)
                {
                    // The shared map is built with a layer count of 1, instead of the light's
                    // ShadowLayers.
                    directionalShadowData = new ForwardDirectionalShadowData(1, shadowMapSize);
                }
            }
        }

        /// <summary>
        /// Check if is need to update/create the shadow data
        /// associated to point light cube maps.
        /// </summary>
        /// <param name="light"></param>
        protected void CheckLight(PointLight light)
        {
            // Only the Cubic technique has shadow data to manage.
            PointLightShadowMapTechnique type = light.ShadowTechnique;

            if (type == PointLightShadowMapTechnique.Cubic)
            {
                if (storeMaps)
                {
                    if (!(light.ShadowData is ForwardCubicShadowData) ||
                        (light.ShadowData != null && !light.ShadowData.IsValid))
                    {
                        if (light.ShadowData != null)
                        {
                            light.ShadowData.Dispose();
                        }

                        // A cube target of shadowMapSize in Rg32 format, which has two 16-bit
                        // channels.
                        light.ShadowData = new ForwardCubicShadowData(
                            RenderManager.RenderTargetManager.MakeRenderTargetCube(
                                shadowMapSize, SurfaceFormat.Rg32));
                    }
                }
                else
                {
                    // Create shadow data if it's not present
                    if (cubicShadowData == null || !cubicShadowData.IsValid)
                    {
                        // The shared cube map is created only when none exists or the current one
                        // is invalid.
                        cubicShadowData = new ForwardCubicShadowData(
                            RenderManager.RenderTargetManager.MakeRenderTargetCube(
                                shadowMapSize, SurfaceFormat.Rg32));
                    }
                }
            }
        }

        /// <summary>
        /// Check if is need to update/create the shadow data
        /// associated to spot lights.
        /// </summary>
        /// <param name="light"></param>
        private void CheckLight(SpotLight light)
        {

            // Store mode gives the light two shadowMapSize-square Rg32 targets when its data is
            // missing, of the wrong type or invalid.
            if (storeMaps)
            {
                if (!(light.ShadowData is ForwardSpotShadowData) ||
                    (light.ShadowData != null && !light.ShadowData.IsValid))
                {
                    light.ShadowData = new ForwardSpotShadowData(
                            RenderManager.RenderTargetManager.MakeRenderTarget2D(
                                shadowMapSize, shadowMapSize, SurfaceFormat.Rg32),
                            RenderManager.RenderTargetManager.MakeRenderTarget2D(
                                shadowMapSize, shadowMapSize, SurfaceFormat.Rg32));
                }
            }
            else
            {
                // Create shadow data if it's not present
                if (spotShadowData == null || !spotShadowData.IsValid)
                {
                    // The shared spot data is created only when none exists or the current one is
                    // invalid.
                    spotShadowData = new ForwardSpotShadowData(
                            RenderManager.RenderTargetManager.MakeRenderTarget2D(
                                shadowMapSize, shadowMapSize, SurfaceFormat.Rg32),
                            RenderManager.RenderTargetManager.MakeRenderTarget2D(
                                shadowMapSize, shadowMapSize, SurfaceFormat.Rg32));
                }
            }
        }
        #endregion
        #region Options

        /// <summary>
        /// Sets quality and map size, then drops the shared maps and those stored on lights so the
        /// next CheckLight rebuilds them at the new size.
        /// </summary>
        public void ApplyOptions(RenderingOptions options)
        {
            this.shadowQuality = options.ShadowQuality;

            // With no explicit size, the size follows quality: Low 256, Medium 512, High 1024,
            // Ultra 2048, and MASTER 4096.
            if (options.ShadowMapSize == null)
            {
                switch (this.shadowQuality)
                {
                    case RenderingQuality.Low:
                        this.shadowMapSize = 256;
                        break;
                    case RenderingQuality.Medium:
                        this.shadowMapSize = 512;
                        break;
                    case RenderingQuality.High:
                        this.shadowMapSize = 1024;
                        break;
                    case RenderingQuality.Ultra:
                        this.shadowMapSize = 2048;
                        break;
                    // MASTER sets 4096 only on the HiDef profile. Otherwise the previous size
                    // stays; for example, a Reach device going from Ultra to MASTER keeps 2048.
                    case RenderingQuality.MASTER:

                        // Not supported on reach
                        if (this.GraphicsDevice.GraphicsProfile == GraphicsProfile.HiDef)
                        {
                            this.shadowMapSize = 4096;
                        }
                            
                        break;
                }
            }
            else
            {
                // An explicit ShadowMapSize overrides the quality table.
                this.shadowMapSize = (int)options.ShadowMapSize;
            }
            this.blurEnabled = options.ShadowMapBlur;

            var manager = RenderManager.ObjectManager;

            for (int i = 0; i < manager.Lights.Count; i++)
            {
                // Lights that are not IShadowableLight are skipped. Each stored map is disposed
                // and set to null, so the next CheckLight in store mode creates one at the new
                // size.
                IShadowableLight light = manager.Lights[i] as IShadowableLight;
                if (light != null && light.ShadowData != null)
                {
                    light.ShadowData.Dispose();
                    light.ShadowData = null;
                }
            }

            // The shared maps are disposed here and the fields are set to null below, so
            // shared-mode CheckLight calls rebuild them.
            if (cubicShadowData != null)
            {
                cubicShadowData.Dispose();
            }

            if (directionalShadowData != null)
            {
                directionalShadowData.Dispose();
            }

            if (spotShadowData != null)
            {
                spotShadowData.Dispose();
            }

            cubicShadowData = null;
            directionalShadowData = null;
            spotShadowData = null;
        }

        #endregion
        #region Other

        /// <summary>
        /// Creates a new blur helper if the current one has been disposed; otherwise it is kept.
        /// </summary>
        public void Reset()
        {
            if (Gaussian.IsDisposed)
            {
                Gaussian = new GaussianBlur();
            }
        }

        #endregion        
    }
}
