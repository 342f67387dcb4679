using System;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    /// <summary>
    /// An omni directional light.
    /// </summary>
    public class PointLight : IShadowableLight, ILight, IPointLight, IPicked
    {
        #region Fields

        /// <summary>
        /// The brightness of the light.
        /// </summary>
        public float Intensity { get; set; }

        /// <summary>
        /// The color of the light.
        /// A value with the range 0 - 1.
        /// </summary>
        public Vector3 Color { get; set; }

        /// <summary>
        /// The location of the light in world space.
        /// </summary>
        public Vector3 Position { get; set; }

        /// <summary>
        /// A tag object for use with the picking system.
        /// </summary>
        public object PickingTag { get; set; }

        /// <summary>
        /// The maximum distance from the light the light reachs.
        /// </summary>
        public float Range { get; set; }

        #endregion

        /// <summary>
        /// Raised from the ShadowType setter with the new value, even when it equals the old one.
        /// </summary>
        public event SetShadowType OnChangeShadowType;

        public IShadowData ShadowData { get; set; }

        protected ShadowType shadowType;

        public ShadowType ShadowType
        {
            get { return shadowType; }
            set
            {
                // The field is updated before handlers run, so a handler reading ShadowType sees
                // the new value.
                shadowType = value;
                if (OnChangeShadowType != null)
                    OnChangeShadowType(value);
            }
        }

        /// <summary>
        /// The shadow map technique used by the shadowed long compatible shadow types.
        /// </summary>
        public PointLightShadowMapTechnique ShadowTechnique { get; set; }

        public float Size { get; set; }

        /// <summary>
        /// Defaults: a white light of unit intensity reaching 20 world units; shadow settings keep
        /// their default values.
        /// </summary>
        public PointLight()
        {
            this.Range = 20f;
            this.Intensity = 1.0f;
            this.Size = 1;
            this.Color = Vector3.One;
        }
    }
}
