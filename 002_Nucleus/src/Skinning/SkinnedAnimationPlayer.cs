#region File Description
//-----------------------------------------------------------------------------
// SkinnedAnimationPlayer
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using System.ComponentModel;
using Microsoft.Xna.Framework;
#endregion
namespace Nucleus.Skinning
{
    /// <summary>
    ///     Called from each animation player at a specific number of bone matrices.
    /// </summary>
    public delegate void SetBoneMatrix(SkinnedAnimationClip currentClip, Frame_Skinned frame,
        BoneKeyFrameCollection bone, Matrix boneMatrix, ref Matrix? newBoneMatrix);


    /// <summary>
    ///     Called from each animation player at a specific number of bone matrices.
    /// </summary>
    public delegate void SetBoneValues(BoneKeyFrameCollection bone, Vector3 scale, Quaternion rotation,
        Vector3 position, ref Vector3? newScale, ref Quaternion? newRotation, ref Vector3? newPosition);


    /// <summary>
    ///     Called from an animation mixer, this is a specific callback for an event used for each player
    /// </summary>
    public delegate void SetSkinnedAnimationPlayer(SkinnedAnimationPlayer player);
}
