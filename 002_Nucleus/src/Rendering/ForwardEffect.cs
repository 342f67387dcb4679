/*
 * Wraps a compiled shader effect for forward lighting, shadow depth passes, fog and skinned meshes
 * behind typed properties. Both constructors call SetShaderBindings, which looks up every named
 * parameter and technique once and stores the handles in fields, so each property is a direct read
 * or write of the shader's own value with no cached copy in between. Clone builds a new instance
 * through the copy constructor, which runs the same lookup so the clone's fields point at its own
 * parameters. The technique properties expose the shader's depth, ambient, point, spot and
 * directional variants, each with plain, shadowed and skinned combinations.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    public class ForwardEffect : Effect, IEffectMatrices, IMaterialEffect
    {
        /// <summary>
        /// Used as the element count when SplitLightProjections is read back; no setter checks
        /// array lengths against it.
        /// </summary>
        static public readonly int MaxShadowLayers = 8;
        /// <summary>
        /// Handles filled by SetShaderBindings. If the shader declares no parameter of a given
        /// name, the collection lookup yields null and the matching property throws a
        /// NullReferenceException when first used.
        /// </summary>
        protected EffectParameter MatBonesParameter;
        protected EffectParameter WorldParameter;
        protected EffectParameter ViewParameter;
        protected EffectParameter ProjectionParameter;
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
        protected EffectParameter FarPlaneParameter;
        protected EffectParameter NormalMapTextureParameter;
        protected EffectParameter NormalMapTextureEnabledParameter;
        protected EffectParameter FogEnabledParameter;
        protected EffectParameter FogEndParameter;
        protected EffectParameter FogStartParameter;
        protected EffectParameter FogColorParameter;
        protected EffectParameter VSMLightBleedingParameter;
        protected EffectParameter SplitsLocationsParameter;
        protected EffectParameter SplitLightProjectionsParameter;
        protected EffectParameter SplitDistancesParameter;
        protected EffectParameter SplitsParameter;

        /// <summary>
        /// Write-only: there is no getter, so the bone palette cannot be read back through this
        /// class and must be tracked by the caller.
        /// </summary>
        public Matrix[] MatBones
        {
            set => MatBonesParameter.SetValue(value);
        }
        /// <summary>
        /// Reads come straight from the effect parameter, so the value returned is whatever was
        /// last set on this instance, or the shader's default.
        /// </summary>
        public Matrix World
        {
            get => WorldParameter.GetValueMatrix();
            set => WorldParameter.SetValue(value);
        }
        public Matrix View
        {
            get => ViewParameter.GetValueMatrix();
            set => ViewParameter.SetValue(value);
        }
        public Matrix Projection
        {
            get => ProjectionParameter.GetValueMatrix();
            set => ProjectionParameter.SetValue(value);
        }
        public Vector3 LightPosition
        {
            get => PositionParameter.GetValueVector3();
            set => PositionParameter.SetValue(value);
        }
        public Vector3 EyePosition
        {
            get => EyePositionParameter.GetValueVector3();
            set => EyePositionParameter.SetValue(value);
        }
        public float LightRange
        {
            get => LightRangeParameter.GetValueSingle();
            set => LightRangeParameter.SetValue(value);
        }
        public float Intensity
        {
            get => InstensityParameter.GetValueSingle();
            set => InstensityParameter.SetValue(value);
        }
        /// <summary>
        /// This property is a Vector3 bound to the shader's light colour, not an XNA Color; the
        /// name shadows the Color type inside this class.
        /// </summary>
        public Vector3 Color
        {
            get => ColorParameter.GetValueVector3();
            set => ColorParameter.SetValue(value);
        }
        public TextureCube CubeMapShadow
        {
            get => CubeMapShadowParamater.GetValueTextureCube();
            set => CubeMapShadowParamater.SetValue(value);
        }
        public float SpecularIntensity
        {
            get => SpecularInstensityParameter.GetValueSingle();
            set => SpecularInstensityParameter.SetValue(value);
        }
        public float SpecularPower
        {
            get => SpecularPowerParameter.GetValueSingle();
            set => SpecularPowerParameter.SetValue(value);
        }
        public Texture2D DiffuseTexture
        {
            get => DiffuseTextureParameter.GetValueTexture2D();
            set => DiffuseTextureParameter.SetValue(value);
        }
        /// <summary>
        /// Independent of DiffuseTexture: assigning a texture does not turn this flag on, so both
        /// must be set for the shader to sample it.
        /// </summary>
        public bool DiffuseTextureEnabled
        {
            get => DiffuseTextureEnabledParameter.GetValueBoolean();
            set => DiffuseTextureEnabledParameter.SetValue(value);
        }
        public Vector3 DiffuseColor
        {
            get => DiffuseColorParameter.GetValueVector3();
            set => DiffuseColorParameter.SetValue(value);
        }

        /// <summary>
        /// Bound to a separate shader boolean from LightMapEnabled; setting one leaves the other
        /// unchanged.
        /// </summary>
        public bool LightMap
        {
            get => LightMapParameter.GetValueBoolean();
            set => LightMapParameter.SetValue(value);
        }
        public Texture2D LightMapTexture
        {
            get => LightMapTextureParameter.GetValueTexture2D();
            set => LightMapTextureParameter.SetValue(value);
        }

        public Texture2D ShadowMapTexture
        {
            get => ShadowMapTextureParameter.GetValueTexture2D();
            set => ShadowMapTextureParameter.SetValue(value);
        }

        public bool LightMapEnabled
        {
            get => LightMapEnabledParameter.GetValueBoolean();
            set => LightMapEnabledParameter.SetValue(value);
        }
        public Vector3 LightDirection
        {
            get => LightDirectionParameter.GetValueVector3();
            set => LightDirectionParameter.SetValue(value);
        }
        /// <summary>
        /// The setter stores the cosine of the given angle in radians, while the getter returns the
        /// stored cosine, not the angle. For example, setting π/3 stores 0.5, and reading it back
        /// yields 0.5, not π/3.
        /// </summary>
        public float SpotOuterCone
        {
            get => SpotOuterConeParameter.GetValueSingle();
            set => SpotOuterConeParameter.SetValue((float)Math.Cos(value));
        }
        /// <summary>
        /// Same conversion as SpotOuterCone: an inner angle of 0 is stored and read back as 1.
        /// </summary>
        public float SpotInnerCone
        {
            get => SpotInnerConeParameter.GetValueSingle();
            set => SpotInnerConeParameter.SetValue((float)Math.Cos(value));
        }
        public Matrix LightView
        {
            get => LightViewParameter.GetValueMatrix();
            set => LightViewParameter.SetValue(value);
        }
        public Matrix LightProjection
        {
            get => LightProjectionParameter.GetValueMatrix();
            set => LightProjectionParameter.SetValue(value);
        }
        public float FarPlane
        {
            get => FarPlaneParameter.GetValueSingle();
            set => FarPlaneParameter.SetValue(value);
        }

        public Texture2D NormalMapTexture
        {
            get => NormalMapTextureParameter.GetValueTexture2D();
            set => NormalMapTextureParameter.SetValue(value);
        }

        /// <summary>
        /// Bound to the shader parameter named NormalMapEnabled; like the diffuse flag, it is not
        /// set by assigning NormalMapTexture.
        /// </summary>
        public bool NormalMapTextureEnabled
        {
            get => NormalMapTextureEnabledParameter.GetValueBoolean();
            set => NormalMapTextureEnabledParameter.SetValue(value);
        }


        public bool FogEnabled
        {
            get => FogEnabledParameter.GetValueBoolean();
            set => FogEnabledParameter.SetValue(value);
        }

        /// <summary>
        /// Passed to the shader unchanged; nothing here requires FogStart to be below FogEnd.
        /// </summary>
        public float FogEnd
        {
            get => FogEndParameter.GetValueSingle();
            set => FogEndParameter.SetValue(value);
        }

        public float FogStart
        {
            get => FogStartParameter.GetValueSingle();
            set => FogStartParameter.SetValue(value);
        }

        public Vector3 FogColor
        {
            get => FogColorParameter.GetValueVector3();
            set => FogColorParameter.SetValue(value);
        }

        public float VSMLightBleeding
        {
            get => VSMLightBleedingParameter.GetValueSingle();
            set => VSMLightBleedingParameter.SetValue(value);
        }

        public Vector2[] SplitsLocations
        {
            // The getter always reads the whole shader array, however many were set. Entries
            // beyond the value of Splits still come back.
            get => SplitsLocationsParameter.GetValueVector2Array();
            set => SplitsLocationsParameter.SetValue(value);
        }
        /// <summary>
        /// The getter always asks for MaxShadowLayers matrices, so it returns eight entries even
        /// when fewer splits were set.
        /// </summary>
        public Matrix[] SplitLightProjections
        {
            get => SplitLightProjectionsParameter.GetValueMatrixArray(MaxShadowLayers);
            set => SplitLightProjectionsParameter.SetValue(value);
        }
        public float[] SplitDistances
        {
            // Reads the whole shader array of floats, whatever the value of Splits.
            get => SplitDistancesParameter.GetValueSingleArray();
            set => SplitDistancesParameter.SetValue(value);
        }
        /// <summary>
        /// Nothing in this class ties Splits to the lengths of SplitsLocations,
        /// SplitLightProjections or SplitDistances; callers must keep the count and the arrays
        /// consistent.
        /// </summary>
        public int Splits
        {
            get => SplitsParameter.GetValueInt32();
            set => SplitsParameter.SetValue(value);
        }

        /// <summary>
        /// The bytecode is compiled against Core.Instance.GraphicsDevice, so the core's device must
        /// exist before this constructor runs.
        /// </summary>
        public ForwardEffect(byte[] effectCode)
            : base(Core.Instance.GraphicsDevice, effectCode)
        {
            SetShaderBindings();
        }

        /// <summary>
        /// Copies the source effect, then rebinds so every cached field refers to the new
        /// instance's parameters and techniques rather than the source's; without the rebind the
        /// copy's properties would write into the original effect.
        /// </summary>
        public ForwardEffect(Effect effect)
            : base(effect)
        {
            SetShaderBindings();
        }

        /// <summary>
        /// Maps each field to the shader's own name, which often differs from the property name:
        /// Intensity reads LightIntensity, Color reads LightColor, SplitsLocations reads
        /// SplitLocations, and the texture samplers use lower-case names. Renaming a shader
        /// parameter requires changing the string here, and an unmatched name leaves its field
        /// null.
        /// </summary>
        private void SetShaderBindings()
        {
            this.WorldParameter = Parameters["World"];
            this.ViewParameter = Parameters["View"];
            this.ProjectionParameter = Parameters["Projection"];
            this.EyePositionParameter = Parameters["EyePosition"];
            this.PositionParameter = Parameters["LightPosition"];
            this.LightRangeParameter = Parameters["LightRange"];
            this.InstensityParameter = Parameters["LightIntensity"];
            this.ColorParameter = Parameters["LightColor"];
            this.CubeMapShadowParamater = Parameters["cubeShadowMap"];
            this.SpecularInstensityParameter = Parameters["SpecularIntensity"];
            this.SpecularPowerParameter = Parameters["SpecularPower"];
            this.DiffuseTextureParameter = Parameters["diffuseTexture"];
            this.DiffuseTextureEnabledParameter = Parameters["DiffuseTextureEnabled"];
            this.DiffuseColorParameter = Parameters["DiffuseColor"];
            this.LightMapParameter = Parameters["LightMap"];
            this.LightMapTextureParameter = Parameters["lightMapTexture"];
            this.LightMapEnabledParameter = Parameters["LightMapEnabled"];
            this.LightDirectionParameter = Parameters["LightDirection"];
            this.MatBonesParameter = Parameters["MatBones"];
            this.FarPlaneParameter = Parameters["FarPlane"];
            this.SpotInnerConeParameter = Parameters["SpotInner"];
            this.SpotOuterConeParameter = Parameters["SpotOuter"];
            this.ShadowMapTextureParameter = Parameters["shadowMapTexture"];
            this.LightViewParameter = Parameters["LightView"];
            this.LightProjectionParameter = Parameters["LightProjection"];
            this.NormalMapTextureParameter = Parameters["normalMapTexture"];
            this.NormalMapTextureEnabledParameter = Parameters["NormalMapEnabled"];
            this.FogEnabledParameter = Parameters["FogEnabled"];
            this.FogStartParameter = Parameters["FogStart"];
            this.FogEndParameter = Parameters["FogEnd"];
            this.FogColorParameter = Parameters["FogColor"];
            this.VSMLightBleedingParameter = Parameters["VSMLightBleeding"];
            this.SplitsLocationsParameter = Parameters["SplitLocations"];
            this.SplitLightProjectionsParameter = Parameters["SplitLightProjections"];
            this.SplitDistancesParameter = Parameters["SplitDistances"];
            this.SplitsParameter = Parameters["Splits"];

            // Technique names must match the shader exactly. The spot variants have no Iris prefix
            // in the shader, and the shadowed directional variants put Shadowed before
            // LightForward, so they differ from the pattern of the property names they are stored
            // in.
            Tech_DepthPointLight = Techniques["DepthPointLight"];
            Tech_DepthPointLightSkinned = Techniques["DepthPointLightSkinned"];
            Tech_Depth = Techniques["Depth"];
            Tech_DepthSkinned = Techniques["DepthSkinned"];
            Tech_AmbientLightForward = Techniques["AmbientLightForward"];
            Tech_AmbientLightForwardSkinned = Techniques["AmbientLightForwardSkinned"];

            //forward
            Tech_IrisPointLightForward = Techniques["IrisPointLightForward"];
            Tech_IrisPointLightForwardSkinned = Techniques["IrisPointLightForwardSkinned"];
            Tech_IrisPointLightShadowedForward = Techniques["IrisPointLightShadowedForward"];
            Tech_IrisPointLightShadowedForwardSkinned = Techniques["IrisPointLightShadowedForwardSkinned"];

            Tech_IrisSpotLightForward = Techniques["SpotLightForward"];
            Tech_IrisSpotLightForwardShadowed = Techniques["SpotLightForwardShadowed"];
            Tech_IrisSpotLightForwardSkinned = Techniques["SpotLightForwardSkinned"];
            Tech_IrisSpotLightForwardShadowedSkinned = Techniques["SpotLightForwardShadowedSkinned"];

            Tech_IrisDirectionalLightForward = Techniques["IrisDirectionalLightForward"];
            Tech_IrisDirectionalLightForwardShadowed = Techniques["IrisDirectionalShadowedLightForward"];
            Tech_IrisDirectionalLightForwardSkinned = Techniques["IrisDirectionalLightForwardSkinned"];
            Tech_IrisDirectionalLightForwardShadowedSkinned = Techniques["IrisDirectionalShadowedLightForwardSkinned"];

        }

        /// <summary>
        /// Assigned only by SetShaderBindings and protected set, so a subclass may replace a
        /// technique after construction; a name missing from the shader leaves the property null.
        /// </summary>
        public EffectTechnique Tech_DepthPointLight { get; protected set; }
        public EffectTechnique Tech_DepthPointLightSkinned { get; protected set; }
        public EffectTechnique Tech_Depth { get; protected set; }
        public EffectTechnique Tech_DepthSkinned { get; protected set; }
        public EffectTechnique Tech_AmbientLightForward { get; protected set; }
        public EffectTechnique Tech_AmbientLightForwardSkinned { get; protected set; }

        //foward
        public EffectTechnique Tech_IrisPointLightForward { get; protected set; }
        public EffectTechnique Tech_IrisPointLightForwardSkinned { get; protected set; }
        public EffectTechnique Tech_IrisPointLightShadowedForward { get; protected set; }
        public EffectTechnique Tech_IrisPointLightShadowedForwardSkinned { get; protected set; }

        public EffectTechnique Tech_IrisSpotLightForward { get; protected set; }
        public EffectTechnique Tech_IrisSpotLightForwardShadowed { get; protected set; }
        public EffectTechnique Tech_IrisSpotLightForwardSkinned { get; protected set; }
        public EffectTechnique Tech_IrisSpotLightForwardShadowedSkinned { get; protected set; }

        public EffectTechnique Tech_IrisDirectionalLightForward { get; protected set; }
        public EffectTechnique Tech_IrisDirectionalLightForwardShadowed { get; protected set; }
        public EffectTechnique Tech_IrisDirectionalLightForwardSkinned { get; protected set; }
        public EffectTechnique Tech_IrisDirectionalLightForwardShadowedSkinned { get; protected set; }






        /// <summary>
        /// Overriding keeps the copy a ForwardEffect with its own bound parameters and technique
        /// handles, so callers can still use the typed properties on the clone.
        /// </summary>
        public override Effect Clone()
        {
            return new ForwardEffect(this);
        }


    }
}
