using System;

namespace Nucleus
{
    /// <summary>
    /// Pairs a frame index with the delegate run when that frame is reached.
    /// </summary>
    public struct Keyframe_Delegate : IBaseKeyframe
    {
        /// <summary>
        /// The keyframe's frame index.
        /// </summary>
        public int Frame { get; set; }
        /// <summary>
        /// The delegate to be called in order to set the animation.
        /// </summary>
        public SetFloatAnimDelegate Delegate { get; set; }
    }
}
