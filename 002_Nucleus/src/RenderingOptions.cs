/*
 * Rendering quality settings: Medium returns the defaults, with all three qualities Medium and
 * shadow-map blur on, and Ultra raises the three qualities to Ultra; both properties build a fresh
 * instance on every read.
 */
namespace Nucleus
{
    public class RenderingOptions
    {
        public static RenderingOptions Medium
        {
            get
            {
                return new RenderingOptions();
            }
        }
        public static RenderingOptions Ultra
        {
            get
            {
                return new RenderingOptions() { ShadowQuality = RenderingQuality.Ultra, EffectQuality = RenderingQuality.Ultra, RenderTargetQuality = RenderingQuality.Ultra };
            }
        }
        protected int? shadowMapSize;
        /// <summary>
        /// Null is stored as is; a power of two such as 1024 is kept, and any other value is
        /// replaced by what IntExtensions.ToPowerOfTwo returns for it.
        /// </summary>
        public int? ShadowMapSize
        {
            get
            {
                return shadowMapSize;
            }
            set
            {
                shadowMapSize = value;
                if (value.HasValue)
                {
                    int v = value.Value;
                    bool isP2 = IntExtensions.IsPowerOfTwo(v);
                    if (!isP2)
                    {
                        v = IntExtensions.ToPowerOfTwo(v);
                        shadowMapSize = v;
                    }
                }
            }
        }
        public RenderingQuality ShadowQuality
        {
            get;
            set;
        }
        public RenderingQuality EffectQuality
        {
            get;
            set;
        }
        public RenderingQuality RenderTargetQuality
        {
            get;
            set;
        }
        /// <summary>
        /// Defaults to true in the constructor, so Ultra keeps it too.
        /// </summary>
        public bool ShadowMapBlur;

        public RenderingOptions()
        {
            ShadowQuality = RenderingQuality.Medium;
            RenderTargetQuality = RenderingQuality.Medium;
            EffectQuality = RenderingQuality.Medium;
            ShadowMapBlur = true;
        }
    }
}
