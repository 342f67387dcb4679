using Microsoft.Xna.Framework;
using Nucleus.Skinning;

namespace Nucleus
{
    /// <summary>
    /// Plays one skinned clip. It writes the absolute bone transforms into the shared
    /// SkinTransforms array, which the caller sizes to the skinned bones.
    /// </summary>
    public class Anim_Skin : IBaseAnimation
    {
        private int time = 0;
        public bool Loop { get; set; }
        public int StartFrame { get; set; }
        public int AnimationEnd { get { return currentClip.Duration; } }
        /// <summary>
        /// Setting the frame recomputes all bone transforms immediately.
        /// </summary>
        public int CurrentFrame { get { return time; } protected set {time = value; UpdateAnimation(); } }


        public Matrix[] SkinTransforms;
        float CurrentLoopFrame = 0;

        public NModel SkinnedModel { get; protected set; }

        SkinnedAnimationClip currentClip;

        public Anim_Skin(Matrix[] SkinTranforms, NModel model, SkinnedAnimationClip clip)
        {
            this.SkinTransforms = SkinTranforms;
            this.SkinnedModel = model;
            currentClip = clip;
        }

        /// <summary>
        /// Starts playing the given clip from frame 0.
        /// </summary>
        public virtual void StartClip(SkinnedAnimationClip clip)
        {
            currentClip = clip;
            CurrentLoopFrame = 0;
        }

        public void Update(int TimeLineCurrentFrame, float frameDif)
        {
            CurrentFrame = TimeLineCurrentFrame;
        }

        /// <summary>
        /// Advances in frames. The frame wraps before the pose is computed, so with AnimationEnd
        /// 40, 45 wraps to 5 and gives the pose at 5.
        /// </summary>
        public void UpdateLoop(float elapsed)
        {
            CurrentLoopFrame += elapsed;
            if (AnimationEnd > 0 && CurrentLoopFrame > AnimationEnd)
            {
                while (CurrentLoopFrame > AnimationEnd)
                {
                    CurrentLoopFrame -= AnimationEnd;
                }
            }
            Update((int)CurrentLoopFrame, 0);
        }

        /// <summary>
        /// Updates the skeleton bones transformations based on the model and the time passed.
        /// </summary>
        protected void UpdateAnimation()
        {
            //update skins
            UpdateRootBone();

            // Bone 0 is the root. Each later bone multiplies by its parent's already-computed
            // transform, so parents must come before their children in the clip's bone order.
            for (int i = 1; i < currentClip.Bones.Count; i++)
                UpdateBone(i);

            // The inverse bind pose is applied only after every absolute transform is known. Doing
            // it inside the bone loop would corrupt the parent transforms that children read.
            for (int i = 0; i < SkinTransforms.Length; ++i)
            {
                SkinnedBone skinBone = SkinnedModel.SkinnedBones[i];
                SkinTransforms[i] = (skinBone.InverseBindPose * SkinTransforms[i]);
            }
        }

        /// <summary>
        /// Updates the transformation of the root bone based on the current animation.
        /// </summary>
        protected void UpdateRootBone()
        {
            BoneKeyFrameCollection boneFrames = currentClip.Bones[0];

            Matrix boneTransform;
            InterpolateBetweenFrames(boneFrames, out boneTransform);
            SkinTransforms[0] = boneTransform;
        }

        /// <summary>
        /// Updates the transformation of bone based on the current animation.
        /// </summary>
        /// <param name="index"></param>
        protected void UpdateBone(int index)
        {
              BoneKeyFrameCollection boneFrames = currentClip.Bones[index];

              Matrix boneTransform;
              InterpolateBetweenFrames(boneFrames, out boneTransform);
              boneTransform = boneTransform * SkinTransforms[boneFrames.Bone.ParentBone];
              SkinTransforms[index] = boneTransform;
        }

        /// <summary>
        /// Interpolates the frames into the orientation, position, and scale of a bone. Uses linear interpolation for rotation, translation and scale.
        /// </summary>
        /// <param name="bone">Bone to take frames from.</param>
        /// <param name="mat">Resulting TRS matrix.</param>
        protected void InterpolateBetweenFrames(BoneKeyFrameCollection bone, out Matrix mat)
        {
            int firstFrame;
            Frame_Skinned fromFrame = bone.FindKeyFrameByTime(this.CurrentFrame, out firstFrame);
            // After the last keyframe it wraps to the first. The span then runs to the clip's
            // Duration, so a loop blends back to the start.
            int nextFrameIndex = (firstFrame + 1) % bone.KeyFrames.Length;
            Frame_Skinned toFrame = bone.KeyFrames[nextFrameIndex];
            float time;
            if (firstFrame == bone.KeyFrames.Length - 1)
                time = this.currentClip.Duration - fromFrame.Frame;
            else
                time = toFrame.Frame - fromFrame.Frame;
            Quaternion orientation;
            Vector3 position, scale;
            // A span of zero or less holds the pose of the first keyframe and avoids dividing by
            // zero.
            if (time > 0.0f)
            {
                int delta = CurrentFrame - fromFrame.Frame;
                // For example, keyframes at 10 and 20 with the current frame at 15 give an amount
                // of 0.5.
                float amount = (float)delta / (float)time;
                // Quaternion.Lerp blends linearly and then normalizes, which is not a spherical
                // interpolation.
                orientation = Quaternion.Lerp(fromFrame.Orientation, toFrame.Orientation, amount);
                position = Vector3.Lerp(fromFrame.Position, toFrame.Position, amount);
                scale = Vector3.Lerp(fromFrame.Scale, toFrame.Scale, amount);
            }
            else
            {
                orientation = fromFrame.Orientation;
                position = fromFrame.Position;
                scale = fromFrame.Scale;
            }
            // Scale, then rotation, then translation, so the translation is not scaled.
            mat = Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(position);
        }
    }
}
