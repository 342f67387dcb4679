using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Helpers for values animated frame by frame.
    /// </summary>
    public static class AnimationUtil
    {
        /// <summary>
        /// Moves current towards target by the share speed * elapsed seconds of the distance left
        /// (all of it once that share reaches 1), so the value eases in over time.
        /// </summary>
        public static float SmoothAnimate(float current, float target, float speed)
        {
            float amount = MathHelper.Clamp(speed * Core.Instance.GameTime.ElapsedSeconds(), 0f, 1f);
            return current + (target - current) * amount;
        }
    }
}
