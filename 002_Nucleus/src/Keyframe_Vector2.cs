using Microsoft.Xna.Framework;

namespace Nucleus
{
   /// <summary>
   /// A value type, so a frame copied into a local and changed leaves the stored frame as it was.
   /// </summary>
   public struct Keyframe_Vector2 : IBaseKeyframe
   {

        /// <summary>
        /// Sets or gets the time this frame apears.
        /// </summary>
        public int Frame { get; set; }

        /// <summary>
        /// Sets or gets the stored state of the object, this means
        /// its color, position, rotation and so on.
        /// </summary>
        public Vector2 State { get; set; }

        /// <summary>
        /// Lerps between state1 and state2 with amount amount.
        /// This is how the colors are genereated.
        /// </summary>
        public Vector2 Lerp(Vector2 state1, Vector2 state2,
            float amount)
        {
            // Both endpoints come from the arguments. This frame's own State is not read.
            return Vector2Util.Lerp(state1, state2, amount);
        }
   }
}
