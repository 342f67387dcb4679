/*
 * Keyframe holding a Vector3 state at a frame. Its Lerp ignores State and blends the two given
 * vectors through Vector3Util.Lerp.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public struct Keyframe_Vector3 : IBaseKeyframe
    {
 

        public int Frame { get; set; }

        public Vector3 State { get; set; }

        public Vector3 Lerp(Vector3 state1, Vector3 state2, float amount)
        {
            return Vector3Util.Lerp(state1, state2, amount);
        }
    }
}
