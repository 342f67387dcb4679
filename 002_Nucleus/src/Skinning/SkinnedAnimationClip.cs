using System.Collections.Generic;

using Microsoft.Xna.Framework.Content;

namespace Nucleus.Skinning
{
    /// <summary>
    /// A collection of animation keyframes for the bones in a skinned model.
    /// </summary>
    public class SkinnedAnimationClip
    {
        /// <summary>
        /// Constructs a new animation clip object.
        /// </summary>
        /// <param name="duration">The duration of the animation.</param>
        /// <param name="bones">The list of bone animations.</param>
        /// <param name="name">The name of the animation.</param>
        public SkinnedAnimationClip(int duration, Dictionary<int, BoneKeyFrameCollection> bones, string name)
        {
            // Duration uses the same units as the keyframe times; the bones are keyed by bone
            // index.
            this.Duration = duration;
            this.Bones = bones;
            this.Name = name;
        }

        /// <summary>
        /// Used when the content pipeline deserializes the clip; that fills Duration and Bones
        /// because they carry ContentSerializer.
        /// </summary>
        private SkinnedAnimationClip() { }


        /// <summary>
        /// The name of the animation.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// The duration of the animation.
        /// </summary>
        [ContentSerializer]
        public int Duration { get; protected set; }

        /// <summary>
        /// The list of bone animations.
        /// </summary>
        [ContentSerializer]
        public Dictionary<int, BoneKeyFrameCollection> Bones { get; protected set; }
    }
}
