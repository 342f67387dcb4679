/*
 * Exposes skinning data: animation clips looked up by name, the list of skinned bones and the
 * bind-pose matrices.
 */
using System.Collections.Generic;

using Nucleus.Skinning;

using Microsoft.Xna.Framework;

namespace Nucleus
{
    public interface ISkinned
    {
        Dictionary<string, SkinnedAnimationClip> AnimationClips { get; }
        List<SkinnedBone> SkinnedBones { get; }

        Matrix[] BindPose { get; }
    }
}
