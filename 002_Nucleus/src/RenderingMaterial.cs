using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// This class helps with the use of materials in pipeline.
    /// Nucleus supports different types of shaders.
    /// </summary>
    public class RenderingMaterial
    {
        /// <summary>
        /// Semantic Effect.
        /// </summary>
        public SemanticEffect Semantic;

        /// <summary>
        /// Effect of material.
        /// </summary>
        public Effect Effect { get; set; }

        /// <summary>
        /// Rendering Manager.
        /// </summary>
        public Rendering.IIrisRenderManager RenderManager { get; protected set; }

        /// <summary>
        /// Nucleus Model Mesh of material.
        /// </summary>
        public NucleusModelMesh Mesh { get; protected set; }

        /// <summary>
        /// Sets double sided material (backface culling).
        /// </summary>
        public bool DoubleSided { get; set; }

        /// <summary>
        /// Creates an empty material.
        /// </summary>
        public RenderingMaterial()
        {
        }

        /// <summary>
        /// Creates a material for a mesh.
        /// </summary>
        /// <param name="mesh"></param>
        public RenderingMaterial(NucleusModelMesh mesh)
        {
            // The render manager is taken from the core singleton here, so only materials built
            // with a mesh can push parameters; the empty constructor leaves it null and Update
            // would then throw.
            RenderManager = Core.Instance.IrisRenderManager;
            Mesh = mesh;
        }

        /// <summary>
        /// Clone effect as the model effects are shared.
        /// </summary>
        public void CloneEffect()
        {
            // Cloning gives this material its own copy so later parameter changes do not reach
            // other meshes that share the original effect.
            Effect = Effect.Clone();
            // The mesh must point at the new effect or it keeps drawing with the shared one.
            Mesh.Effect = Effect;
            // Pushes all current settings into the fresh effect, which starts with the values of
            // the one it was cloned from.
            Update();
        }

        /// <summary>
        /// Sets a completely new effect.
        /// </summary>
        /// <param name="fx"></param>
        public void NewEffect(Effect fx)
        {
            Effect = fx;
            Mesh.Effect = fx;
            Update();
        }

        /// <summary>
        /// Sets a completely new effect and enables semantic effect.
        /// </summary>
        /// <param name="fx"></param>
        public void NewEffect(Effect fx, bool handleParameteres)
        {
            Effect = fx;
            Mesh.Effect = fx;

            // The semantic wrapper is rebuilt only on request; otherwise any earlier one stays and
            // still refers to the previous effect.
            if (handleParameteres)
            {
                Semantic = new SemanticEffect(fx);
            }

            // Update runs after the semantic wrapper is set so the parameter push sees the
            // matching effect.
            Update();
        }

        /// <summary>
        /// Returns true if material can be transparent.
        /// </summary>
        public bool Transparent { get; set; }


        /// <summary>
        /// Indicates if effect shall be update.
        /// </summary>
        public bool UpdateEffect = true;

        /// <summary>
        /// Update effect.
        /// </summary>
        protected virtual void Update()
        {
            // Setting UpdateEffect to false lets several properties change without a shader push
            // per assignment; the values are stored anyway and go out on the next Update while the
            // flag is true.
            if (UpdateEffect)
            {
                // Only the effect and this material are passed; the null arguments are left for
                // the render manager to handle.
                RenderManager.SetParameters(null, Effect, null, null, null, this, true);
            }
        }

        #region Changes

        /// <summary>
        /// Specular Intensity.
        /// </summary>
        private float specularIntensity = 1f;
        /// <summary>
        /// Every setter below calls Update, so each assignment costs one full parameter push.
        /// </summary>
        public float SpecularIntensity { get { return specularIntensity; } set { specularIntensity = value; Update(); } }

        /// <summary>
        /// Specular power.
        /// </summary>
        private float specularPower = 16;
        public float SpecularPower { get { return specularPower; } set { specularPower = value; Update(); } }

        /// <summary>
        /// Specular Color.
        /// </summary>
        private Vector3 specularColor = Vector3.One;
        public Vector3 SpecularColor { get { return specularColor; } set { specularColor = value; Update(); } }

        /// <summary>
        /// Diffuse Texture.
        /// </summary>
        private Texture2D diffuseTexture;
        /// <summary>
        /// Assigning a texture also turns the flag on, and assigning null turns it off, so the flag
        /// follows the texture unless set afterwards.
        /// </summary>
        public Texture2D DiffuseTexture { get { return diffuseTexture; } set { diffuseTexture = value; if (diffuseTexture == null) diffuseTextureEnabled = false; else diffuseTextureEnabled = true; Update(); } }


        /// <summary>
        /// Diffuse Texture Enabled.
        /// </summary>
        private bool diffuseTextureEnabled = false;
        public bool DiffuseTextureEnabled { get { return diffuseTextureEnabled; } set { diffuseTextureEnabled = value; Update(); } }

        /// <summary>
        /// Light Map Texture.
        /// </summary>
        private Texture2D lightMapTexture;
        /// <summary>
        /// As with the diffuse and normal map setters, the enabled flag follows whether a texture
        /// is present.
        /// </summary>
        public Texture2D LightMapTexture { get { return lightMapTexture; } set { lightMapTexture = value; lightMapTextureEnabled = value != null; Update(); } }

        /// <summary>
        /// Normal Map Enabled.
        /// </summary>
        private bool normalMapEnabled = false;
        public bool NormalMapEnabled { get { return normalMapEnabled; } set { normalMapEnabled = value; Update(); } }

        /// <summary>
        /// Normal Map texture.
        /// </summary>
        private Texture2D normalMapTexture;
        /// <summary>
        /// The enabled flag follows whether a texture is present.
        /// </summary>
        public Texture2D NormalMapTexture { get { return normalMapTexture; } set { normalMapTexture = value; normalMapEnabled = value != null ? true : false; Update(); } }

        /// <summary>
        /// Light Map Texture Enabled.
        /// </summary>
        private bool lightMapTextureEnabled = false;
        public bool LightMapTextureEnabled { get { return lightMapTextureEnabled; } set { lightMapTextureEnabled = value; Update(); } }

        /// <summary>
        /// Diffuse Color.
        /// </summary>
        private Vector3 diffuseColor = Vector3.One;
        public Vector3 DiffuseColor { get { return diffuseColor; } set { diffuseColor = value; Update(); } }

        /// <summary>
        /// Emissive Color.
        /// </summary>
        private Vector3 emissiveColor;
        public Vector3 EmissiveColor { get { return emissiveColor; } set { emissiveColor = value; Update(); } }

        /// <summary>
        /// Material Alpha.
        /// </summary>
        private float alpha = 1f;
        public float Alpha { get { return alpha; } set { alpha = value; Update(); } }

        /// <summary>
        /// Reference alpha.
        /// </summary>
        private int refAlpha = 0;
        /// <summary>
        /// Used with AlphaFunction as an alpha test; with the default Greater and 0, only pixels
        /// with alpha above zero pass.
        /// </summary>
        public int ReferenceAlpha { get { return refAlpha; } set { refAlpha = value; Update(); } }

        /// <summary>
        /// AlphaFunction comparation.
        /// </summary>
        private CompareFunction alphaFunction = CompareFunction.Greater;
        public CompareFunction AlphaFunction { get { return alphaFunction; } set { alphaFunction = value; Update(); } }

        #endregion
    }
}
