/*
 * Converts between milliseconds, seconds and frame counts, where one frame lasts timeStep
 * milliseconds.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public static class ConversionUtil
    {
        public static float MillisecondToSecond(float milliseconds)
        {
            return milliseconds / 1000f;
        }

        public static float SecondToMillisecond(float seconds)
        {
            return seconds * 1000f;
        }

        public static float FrameToMillisecond(float frame, float timeStep)
        {
            return frame * timeStep;
        }

        /// <summary>
        /// timeStep is turned into seconds first. For example, 30 frames at a 16 ms step give 30 ×
        /// 0.016 = 0.48 seconds.
        /// </summary>
        public static float FrameToSecond(float frame, float timeStep)
        {
            var toSecond = MillisecondToSecond(timeStep);

            return frame * toSecond;
        }
    }
}
