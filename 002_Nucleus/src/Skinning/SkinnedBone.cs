using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace Nucleus.Skinning
{
    /// <summary>
    /// One bone of a skinned model's skeleton: its inverse bind pose, the index of its parent
    /// bone (-1 for the root) and its name.
    /// </summary>
    [DebuggerDisplay( "{Name}" )]
    public class SkinnedBone
    {
        /// <summary>
        /// Creates a bone.
        /// </summary>
        /// <param name="inverseBindPose">Takes the bone from model space to its bind-pose space.</param>
        /// <param name="parentBone">Index of the parent bone, -1 for the root.</param>
        /// <param name="name">The bone's name.</param>
        public SkinnedBone( Matrix inverseBindPose, int parentBone, string name )
        {
            this.InverseBindPose = inverseBindPose;
            this.ParentBone = parentBone;
            this.Name = name;
        }

        /// <summary>
        /// The inverse of the bone's model-space bind pose. Multiplied on the left of the
        /// animated model-space transform to give the skin transform.
        /// </summary>
        public Matrix InverseBindPose { get; protected set; }

        /// <summary>
        /// Index of the parent bone in the skeleton, -1 for the root.
        /// </summary>
        public int ParentBone { get; protected set; }

        /// <summary>
        /// The bone's name.
        /// </summary>
        public string Name { get; protected set; }
    }
}
