using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Keyframe of an actor's transform. Translation, orientation (rotation in a Vector3) and
    /// scale are each optional; a missing one lets Anim_Actor fall back to its start world.
    /// </summary>
    public class Keyframe_Actor : IBaseKeyframe
    {
        /// <summary>
        /// Creates a keyframe at the given frame.
        /// </summary>
        public Keyframe_Actor(Vector3? translation, Vector3? orientation, Vector3? scale, int frame)
        {
            this.Translation = translation;
            this.Orientation = orientation;
            this.Scale = scale;
            this.Frame = frame;
        }

        /// <summary>
        /// Sets or gets the time this frame appears.
        /// </summary>
        public int Frame { get; set; }

        /// <summary>
        /// The position at this frame, or null to keep the start position.
        /// </summary>
        public Vector3? Translation { get; set; }

        /// <summary>
        /// The rotation at this frame, as passed to MatrixUtil.CreateRotation, or null for none.
        /// </summary>
        public Vector3? Orientation { get; set; }

        /// <summary>
        /// The scale at this frame, or null to keep the start scale.
        /// </summary>
        public Vector3? Scale { get; set; }
    }
}
