using System.Collections.Generic;
using System.Diagnostics;

namespace Nucleus.Skinning
{
    /// <summary>
    /// The keyframes one bone has in one animation clip, sorted by frame.
    /// </summary>
    [DebuggerDisplay( "Bone:{BoneIndex} Frames:{KeyFrames.Length}" )]
    public class BoneKeyFrameCollection
    {
        /// <summary>
        /// The skeleton the bone index points into.
        /// </summary>
        private List<SkinnedBone> bones;

        /// <summary>
        /// Creates the keyframe track of one bone.
        /// </summary>
        /// <param name="bones">The model's skeleton.</param>
        /// <param name="boneIndex">Index of the animated bone in the skeleton.</param>
        /// <param name="keyFrames">The bone's keyframes, sorted by frame.</param>
        public BoneKeyFrameCollection( List<SkinnedBone> bones, int boneIndex, Frame_Skinned[] keyFrames )
        {
            this.bones = bones;
            this.BoneIndex = boneIndex;
            this.KeyFrames = keyFrames;
        }

        /// <summary>
        /// The animated bone, looked up in the skeleton given at construction.
        /// </summary>
        public SkinnedBone Bone
        {
            get
            {
                return this.bones[this.BoneIndex];
            }
        }

        /// <summary>
        /// Index of the animated bone in the skeleton.
        /// </summary>
        public int BoneIndex { get; protected set; }

        /// <summary>
        /// The bone's keyframes, sorted by frame.
        /// </summary>
        public Frame_Skinned[] KeyFrames { get; protected set; }

        /// <summary>
        /// Finds the keyframe the given time falls on: the last one whose frame is at or before
        /// the time. A time before the first keyframe gives the first one.
        /// </summary>
        /// <param name="time">The time, in the clip's frame units.</param>
        public Frame_Skinned FindKeyFrameByTime( int time )
        {
            int index;
            return this.FindKeyFrameByTime( time, out index );
        }

        /// <summary>
        /// Finds the keyframe the given time falls on: the last one whose frame is at or before
        /// the time. A time before the first keyframe gives the first one.
        /// </summary>
        /// <param name="time">The time, in the clip's frame units.</param>
        /// <param name="index">Receives the keyframe's index in <see cref="KeyFrames"/>.</param>
        public Frame_Skinned FindKeyFrameByTime( int time, out int index )
        {
            // Binary search for the last keyframe with Frame <= time.
            int low = 0;
            int high = this.KeyFrames.Length - 1;
            index = 0;

            while ( low <= high )
            {
                int mid = ( low + high ) / 2;
                if ( this.KeyFrames[mid].Frame <= time )
                {
                    index = mid;
                    low = mid + 1;
                }
                else
                {
                    high = mid - 1;
                }
            }

            return this.KeyFrames[index];
        }
    }
}
