/*
 * Wraps a compiled deferred-shading effect and exposes its shader parameters and techniques as
 * typed C# properties. Both constructors look up every parameter and technique handle once, by
 * string name, in SetShaderBindings. After that, each property getter and setter reads or writes
 * through its cached EffectParameter. The effect's own parameter storage is therefore the only
 * state, and a getter returns whatever was last written or the effect's initial value. Callers set
 * the G-buffer textures, camera matrices, light values and cascade split data here, then use one
 * of the Tech_ techniques. Clone keeps the subclass and rebinds the handles to the copy.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    public class DeferredEffect : Effect, IEffectMatrices, IMaterialEffect
    {
        #region Fields

        /// <summary>
        /// Handles cached by SetShaderBindings, so a property access never repeats the name lookup.
        /// None of these fields holds a value of its own; each only points into the effect's
        /// parameter collection.
        /// </summary>
        protected EffectParameter MatBonesParameter;

        protected EffectParameter WorldParameter;
        protected EffectParameter ViewParameter;
        protected EffectParameter ProjectionParameter;
        protected EffectParameter InvertViewProjectionParameter;
        protected EffectParameter FarPlaneParameter;
        protected EffectParameter HalfPixelParameter;

        /// <summary>
        /// Several handles bind shader names that differ from the field names: PositionParameter
        /// binds "LightPosition", InstensityParameter binds "LightIntensity" and ColorParameter
        /// binds "LightColor". A shader rename has to follow the string in SetShaderBindings, not
        /// the field.
        /// </summary>
        protected EffectParameter PositionParameter;
        protected EffectParameter EyePositionParameter;
        protected EffectParameter LightRangeParameter;
        protected EffectParameter InstensityParameter;
        protected EffectParameter ColorParameter;
        protected EffectParameter CubeMapShadowParamater;

        protected EffectParameter SpecularInstensityParameter;
        protected EffectParameter SpecularPowerParameter;

        protected EffectParameter DiffuseTextureParameter;
        protected EffectParameter DiffuseTextureEnabledParameter;
        protected EffectParameter DiffuseColorParameter;

        protected EffectParameter LightMapParameter;
        protected EffectParameter LightMapTextureParameter;
        protected EffectParameter ShadowMapTextureParameter;
        protected EffectParameter LightMapEnabledParameter;

        protected EffectParameter LightDirectionParameter;
        protected EffectParameter SpotOuterConeParameter;
        protected EffectParameter SpotInnerConeParameter;

        protected EffectParameter LightViewParameter;
        protected EffectParameter LightProjectionParameter;

        protected EffectParameter NormalMapTextureParameter;
        protected EffectParameter NormalMapTextureEnabledParameter;

        protected EffectParameter FogEnabledParameter;
        protected EffectParameter FogEndParameter;
        protected EffectParameter FogStartParameter;
        protected EffectParameter FogColorParameter;

        protected EffectParameter VSMLightBleedingParameter;

        /// <summary>
        /// Cascade split data. SplitsLocationsParameter binds "SplitLocations", without the s after
        /// Split. SplitLightProjectionsParameter is read back as MaxShadowLayers matrices.
        /// </summary>
        protected EffectParameter SplitsLocationsParameter;
        protected EffectParameter SplitLightProjectionsParameter;
        protected EffectParameter SplitDistancesParameter;
        protected EffectParameter SplitsParameter;

        /// <summary>
        /// The SplitLightProjections getter passes this as its element count, so with 8 it returns
        /// an array of 8 matrices, whatever length was last written.
        /// </summary>
        public static readonly int MaxShadowLayers = 8;

        /// <summary>
        /// Texture slots for the G-buffer. The GBuffer setter fills Color, Normal and Depth
        /// together; Lights is set only through GBuffer_Lights.
        /// </summary>
        protected EffectParameter gBuffer_Color;
        protected EffectParameter gBuffer_Depth;
        protected EffectParameter gBuffer_Normal;
        protected EffectParameter gBuffer_Lights;

        #endregion

        #region Properties
        /// <summary>
        /// Write-only: the bone matrices go straight into the shader array, and no getter reads
        /// them back.
        /// </summary>
        public Matrix[] MatBones
        {
           
            set { MatBonesParameter.SetValue(value); }
        }
        
        /// <summary>
        /// Like every property below, World has no backing field. The getter reads the matrix back
        /// from the effect's parameter storage, so it returns the last value set on this effect
        /// instance.
        /// </summary>
        public Matrix World
        {
            get { return WorldParameter.GetValueMatrix(); }
            set { WorldParameter.SetValue(value); }
        }

        public Matrix View
        {
            get { return ViewParameter.GetValueMatrix(); }
            set { ViewParameter.SetValue(value); }
        }

        public Matrix Projection
        {
            get { return ProjectionParameter.GetValueMatrix(); }
            set { ProjectionParameter.SetValue(value); }
        }

        public Matrix InvertViewProjection
        {
            get { return InvertViewProjectionParameter.GetValueMatrix(); }
            set { InvertViewProjectionParameter.SetValue(value); }
        }

        public float FarPlane
        {
            get { return FarPlaneParameter.GetValueSingle(); }
            set { FarPlaneParameter.SetValue(value); }
        }

        /// <summary>
        /// Stored as given, and nothing in this class derives it from the viewport. It keeps its
        /// old value after a target size change until a caller sets it again.
        /// </summary>
        public Vector2 HalfPixel
        {
            get { return HalfPixelParameter.GetValueVector2(); }
            set { HalfPixelParameter.SetValue(value); }
        }

        public Vector3 LightPosition
        {
            get { return PositionParameter.GetValueVector3(); }
            set { PositionParameter.SetValue(value); }
        }

        public Vector3 EyePosition
        {
            get { return EyePositionParameter.GetValueVector3(); }
            set { EyePositionParameter.SetValue(value); }
        }

        public float LightRange
        {
            get { return LightRangeParameter.GetValueSingle(); }
            set { LightRangeParameter.SetValue(value); }
        }

        /// <summary>
        /// Writes the shader's "LightIntensity", the light's value rather than a material value.
        /// </summary>
        public float Intensity
        {
            get { return InstensityParameter.GetValueSingle(); }
            set { InstensityParameter.SetValue(value); }
        }

        /// <summary>
        /// The light's colour ("LightColor"), separate from the material's DiffuseColor.
        /// </summary>
        public Vector3 Color
        {
            get { return ColorParameter.GetValueVector3(); }
            set { ColorParameter.SetValue(value); }
        }

        public TextureCube CubeMapShadow
        {
            get { return CubeMapShadowParamater.GetValueTextureCube(); }
            set { CubeMapShadowParamater.SetValue(value); }
        }

        public float SpecularIntensity
        {
            get { return SpecularInstensityParameter.GetValueSingle(); }
            set { SpecularInstensityParameter.SetValue(value); }
        }

        public float SpecularPower
        {
            get { return SpecularPowerParameter.GetValueSingle(); }
            set { SpecularPowerParameter.SetValue(value); }
        }

        public Texture2D DiffuseTexture
        {
            get { return DiffuseTextureParameter.GetValueTexture2D(); }
            set { DiffuseTextureParameter.SetValue(value); }
        }

        public bool DiffuseTextureEnabled
        {
            get { return DiffuseTextureEnabledParameter.GetValueBoolean(); }
            set { DiffuseTextureEnabledParameter.SetValue(value); }
        }

        public Vector3 DiffuseColor
        {
            get { return DiffuseColorParameter.GetValueVector3(); }
            set { DiffuseColorParameter.SetValue(value); }
        }

        /// <summary>
        /// LightMap and LightMapEnabled bind two separate shader booleans, "LightMap" and
        /// "LightMapEnabled". Setting one does not change the other.
        /// </summary>
        public bool LightMap
        {
            get { return LightMapParameter.GetValueBoolean(); }
            set { LightMapParameter.SetValue(value); }
        }

        public Texture2D LightMapTexture
        {
            get { return LightMapTextureParameter.GetValueTexture2D(); }
            set { LightMapTextureParameter.SetValue(value); }
        }

        public Texture2D ShadowMapTexture
        {
            get { return ShadowMapTextureParameter.GetValueTexture2D(); }
            set { ShadowMapTextureParameter.SetValue(value); }
        }

        public bool LightMapEnabled
        {
            get { return LightMapEnabledParameter.GetValueBoolean(); }
            set { LightMapEnabledParameter.SetValue(value); }
        }

        public Vector3 LightDirection
        {
            get { return LightDirectionParameter.GetValueVector3(); }
            set { LightDirectionParameter.SetValue(value); }
        }

        /// <summary>
        /// The setter stores the cosine of the angle it receives, taken as radians because Math.Cos
        /// works in radians. The getter returns that stored cosine, so a round trip does not give
        /// the angle back: setting π/4 (about 0.785) stores and then returns about 0.7071.
        /// </summary>
        public float SpotOuterCone
        {
            get { return SpotOuterConeParameter.GetValueSingle(); }
            set { SpotOuterConeParameter.SetValue((float)Math.Cos(value)); }
        }

        /// <summary>
        /// Same conversion as SpotOuterCone: an inner cone of π/6 is stored and read back as about
        /// 0.866.
        /// </summary>
        public float SpotInnerCone
        {
            get { return SpotInnerConeParameter.GetValueSingle(); }
            set { SpotInnerConeParameter.SetValue((float)Math.Cos(value)); }
        }

        public Matrix LightView
        {
            get { return LightViewParameter.GetValueMatrix(); }
            set { LightViewParameter.SetValue(value); }
        }

        public Matrix LightProjection
        {
            get { return LightProjectionParameter.GetValueMatrix(); }
            set { LightProjectionParameter.SetValue(value); }
        }

        public Texture2D NormalMapTexture
        {
            get { return NormalMapTextureParameter.GetValueTexture2D(); }
            set { NormalMapTextureParameter.SetValue(value); }
        }

        public bool NormalMapTextureEnabled
        {
            get { return NormalMapTextureEnabledParameter.GetValueBoolean(); }
            set { NormalMapTextureEnabledParameter.SetValue(value); }
        }

        public bool FogEnabled
        {
            get { return FogEnabledParameter.GetValueBoolean(); }
            set { FogEnabledParameter.SetValue(value); }
        }

        public float FogEnd
        {
            get { return FogEndParameter.GetValueSingle(); }
            set { FogEndParameter.SetValue(value); }
        }

        public float FogStart
        {
            get { return FogStartParameter.GetValueSingle(); }
            set { FogStartParameter.SetValue(value); }
        }

        public Vector3 FogColor
        {
            get { return FogColorParameter.GetValueVector3(); }
            set { FogColorParameter.SetValue(value); }
        }

        public float VSMLightBleeding
        {
            get { return VSMLightBleedingParameter.GetValueSingle(); }
            set { VSMLightBleedingParameter.SetValue(value); }
        }

        /// <summary>
        /// Reads back the whole shader array whatever length was last written.
        /// </summary>
        public Vector2[] SplitsLocations
        {
            get { return SplitsLocationsParameter.GetValueVector2Array(); }
            set { SplitsLocationsParameter.SetValue(value); }
        }

        /// <summary>
        /// The getter always requests MaxShadowLayers matrices, so it returns 8 elements even if
        /// fewer were written. The setter writes whatever length it is given.
        /// </summary>
        public Matrix[] SplitLightProjections
        {
            get { return SplitLightProjectionsParameter.GetValueMatrixArray(MaxShadowLayers); }
            set { SplitLightProjectionsParameter.SetValue(value); }
        }

        public float[] SplitDistances
        {
            get { return SplitDistancesParameter.GetValueSingleArray(); }
            set { SplitDistancesParameter.SetValue(value); }
        }

        /// <summary>
        /// The split count is stored as an integer parameter. Nothing here checks it against
        /// SplitDistances or MaxShadowLayers.
        /// </summary>
        public int Splits
        {
            get { return SplitsParameter.GetValueInt32(); }
            set { SplitsParameter.SetValue(value); }
        }

        public Texture2D GBuffer_Color
        {
            get { return gBuffer_Color.GetValueTexture2D(); }
            set { gBuffer_Color.SetValue(value); }
        }

        public Texture2D GBuffer_Depth
        {
            get { return gBuffer_Depth.GetValueTexture2D(); }
            set { gBuffer_Depth.SetValue(value); }
        }

        public Texture2D GBuffer_Normal
        {
            get { return gBuffer_Normal.GetValueTexture2D(); }
            set { gBuffer_Normal.SetValue(value); }
        }

        public Texture2D GBuffer_Lights
        {
            get { return gBuffer_Lights.GetValueTexture2D(); }
            set { gBuffer_Lights.SetValue(value); }
        }

        /// <summary>
        /// Write-only shortcut that binds the Color, Normal and Depth textures of a GBuffer in one
        /// assignment. gBuffer_Lights is not touched and keeps its previous texture. A null value
        /// throws when its members are read.
        /// </summary>
        public GBuffer GBuffer
        {
            set
            {
                gBuffer_Color.SetValue(value.Color);
                gBuffer_Normal.SetValue(value.Normal);
                gBuffer_Depth.SetValue(value.Depth);
            }
        }

        /// <summary>
        /// Technique handles resolved once in SetShaderBindings and settable only by this class or
        /// subclasses. Plain and Skinned, and unshadowed and Shadowed, variants all come from this
        /// one effect, so they read the same parameters set through the properties above.
        /// </summary>
        public EffectTechnique Tech_MakeGBuffer { get; protected set; }
        public EffectTechnique Tech_MakeGBufferSkinned { get; protected set; }
        public EffectTechnique Tech_ClearGBuffer { get; protected set; }
        public EffectTechnique Tech_MixGBuffer { get; protected set; }
        public EffectTechnique Tech_DirectionalLight { get; protected set; }
        public EffectTechnique Tech_DirectionalLightShadowed { get; protected set; }
        public EffectTechnique Tech_PointLight { get; protected set; }
        public EffectTechnique Tech_PointLightShadowed { get; protected set; }

        public EffectTechnique Tech_SpotLight { get; protected set; }
        public EffectTechnique Tech_SpotLightShadowed { get; protected set; }

        public EffectTechnique Tech_DepthPointLight { get; protected set; }
        public EffectTechnique Tech_DepthPointLightSkinned { get; protected set; }

        public EffectTechnique Tech_Depth { get; protected set; }
        public EffectTechnique Tech_DepthSkinned { get; protected set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Builds the effect from compiled bytecode on Core.Instance's graphics device, so that
        /// device must exist before this constructor runs.
        /// </summary>
        public DeferredEffect(byte[] effectCode)
            : base(Core.Instance.GraphicsDevice, effectCode)
        {
            SetShaderBindings();
        }

        /// <summary>
        /// Used by Clone. The copy has its own parameter and technique collections, so the handles
        /// are looked up again on it; handles taken from the source would write to the source
        /// effect.
        /// </summary>
        public DeferredEffect(Effect effect)
            : base(effect)
        {
            SetShaderBindings();
        }

        #endregion

        /// <summary>
        /// Resolves every cached handle by exact shader name from Parameters and Techniques. It
        /// runs in both constructors before any property can be used, and these strings, not the C#
        /// names, are what must match the compiled shader.
        /// </summary>
        private void SetShaderBindings()
        {
            WorldParameter = Parameters["World"];
            ViewParameter = Parameters["View"];
            ProjectionParameter = Parameters["Projection"];
            InvertViewProjectionParameter = Parameters["InvertViewProjection"];

            EyePositionParameter = Parameters["EyePosition"];

            PositionParameter = Parameters["LightPosition"];
            LightRangeParameter = Parameters["LightRange"];
            InstensityParameter = Parameters["LightIntensity"];
            ColorParameter = Parameters["LightColor"];
            CubeMapShadowParamater = Parameters["cubeShadowMap"];

            SpecularInstensityParameter = Parameters["SpecularIntensity"];
            SpecularPowerParameter = Parameters["SpecularPower"];

            DiffuseTextureParameter = Parameters["diffuseTexture"];
            DiffuseTextureEnabledParameter = Parameters["DiffuseTextureEnabled"];
            DiffuseColorParameter = Parameters["DiffuseColor"];

            LightMapParameter = Parameters["LightMap"];
            LightMapTextureParameter = Parameters["lightMapTexture"];
            LightMapEnabledParameter = Parameters["LightMapEnabled"];

            LightDirectionParameter = Parameters["LightDirection"];

            MatBonesParameter = Parameters["MatBones"];

            FarPlaneParameter = Parameters["FarPlane"];

            // The inner and outer cone handles bind "SpotInner" and "SpotOuter". Each receives a
            // cosine from its property setter, not an angle.
            SpotInnerConeParameter = Parameters["SpotInner"];
            SpotOuterConeParameter = Parameters["SpotOuter"];

            ShadowMapTextureParameter = Parameters["shadowMapTexture"];
            LightViewParameter = Parameters["LightView"];
            LightProjectionParameter = Parameters["LightProjection"];

            NormalMapTextureParameter = Parameters["normalMapTexture"];
            NormalMapTextureEnabledParameter = Parameters["NormalMapEnabled"];

            FogEnabledParameter = Parameters["FogEnabled"];
            FogStartParameter = Parameters["FogStart"];
            FogEndParameter = Parameters["FogEnd"];
            FogColorParameter = Parameters["FogColor"];

            VSMLightBleedingParameter = Parameters["VSMLightBleeding"];

            SplitsLocationsParameter = Parameters["SplitLocations"];
            SplitLightProjectionsParameter = Parameters["SplitLightProjections"];
            SplitDistancesParameter = Parameters["SplitDistances"];
            SplitsParameter = Parameters["Splits"];
            HalfPixelParameter = Parameters["HalfPixel"];

            gBuffer_Depth = Parameters["gBuffer_Depth"];
            gBuffer_Normal = Parameters["gBuffer_Normal"];
            gBuffer_Color = Parameters["gBuffer_Color"];
            gBuffer_Lights = Parameters["gBuffer_Lights"];

            Tech_MakeGBuffer = Techniques["MakeGBuffer"];
            Tech_MakeGBufferSkinned = Techniques["MakeGBufferSkinned"];
            Tech_ClearGBuffer = Techniques["ClearGBuffer"];
            Tech_MixGBuffer = Techniques["MixGBuffer"];
            Tech_DirectionalLight = Techniques["DirectionalLight"];
            Tech_DirectionalLightShadowed = Techniques["DirectionalLightShadowed"];
            Tech_PointLight = Techniques["PointLight"];
            Tech_PointLightShadowed = Techniques["PointLightShadowed"];

            Tech_SpotLight = Techniques["SpotLight"];
            Tech_SpotLightShadowed = Techniques["SpotLightShadowed"];

            Tech_DepthPointLight = Techniques["DepthPointLight"];
            Tech_DepthPointLightSkinned = Techniques["DepthPointLightSkinned"];

            Tech_Depth = Techniques["Depth"];
            Tech_DepthSkinned = Techniques["DepthSkinned"];
        }

        /// <summary>
        /// Returns a DeferredEffect instead of a plain Effect, so a clone still exposes the typed
        /// properties and techniques, bound to its own parameter storage.
        /// </summary>
        public override Effect Clone()
        {
            return new DeferredEffect(this);
        }
    }
}
