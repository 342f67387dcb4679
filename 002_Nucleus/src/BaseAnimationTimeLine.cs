
/*
 * Drives a list of IBaseAnimation objects from the global animation manager's frame clock. Each
 * Update clears PlayedAnimation. Then, when Play is set and the manager is playing, it replays
 * skipped frames in steps of MinCorrectionFrameDif before handling the real frame. The private
 * Update sends each animation either a loop update or a frame relative to its StartFrame.
 * PlayedAnimation ends true when any animation was updated.
 */
namespace Nucleus
{
    public class BaseAnimationTimeLine : BaseControl
    {
        public virtual System.Collections.Generic.List<IBaseAnimation> Animations { get; set; }
        public virtual bool Play { get; set; }
        public bool PlayedAnimation { get; set; }

        public BaseAnimationTimeLine() : base()
        {
             Play = true;
        }

        public virtual void AddAnimation (IBaseAnimation animation)
        {
            if (Animations == null) Animations = new System.Collections.Generic.List<IBaseAnimation>();
            // Set so the timeline reports activity until the next Update clears it.
            PlayedAnimation = true;
            Animations.Add (animation);
        }

        public virtual void RemoveAnimation (IBaseAnimation animation)
        {
            if (Animations == null) Animations = new System.Collections.Generic.List<IBaseAnimation>();
            Animations.Remove(animation);
        }

        /// <summary>
        /// Static, so every timeline shares the same step size.
        /// </summary>
        public static float MinCorrectionFrameDif = 1.3f;
        public override void Update()
        {
            base.Update();

            PlayedAnimation = false;
            if (Play)
                if (Core.Instance.AnimationManager.Playing)
                    if (Animations != null)
                    {
                        float FrameDif = Core.Instance.AnimationManager.FrameDifference;
                        float CurrentFrame = Core.Instance.AnimationManager.CurrentFrame;
                        // Catch-up for large frame jumps. For example, FrameDif 4 at frame 100
                        // replays frames 98.7, 97.4 and 96.1, from latest to earliest, with zero
                        // difference and no loop updates, then runs frame 100 with the full
                        // difference.
                        if(FrameDif > MinCorrectionFrameDif)
                        {
                            float tempFrameDif = 0;
                            while (tempFrameDif + MinCorrectionFrameDif < FrameDif)
                            {
                                tempFrameDif += MinCorrectionFrameDif;
                                Update(CurrentFrame - tempFrameDif, 0, false);
                            }
                        }
                        Update(CurrentFrame, FrameDif, true);
                    }

        }

        private void Update(float currentFrame, float frameDif, bool loop)
        {
            for (int i = 0; i < Animations.Count; i++)
            {
                var anim = Animations[i];
                // Looping animations that have started advance only on the final call, by the
                // frame difference; catch-up calls skip them. Before StartFrame they fall through
                // to the else branch, which also rejects them.
                if (anim.Loop && currentFrame >= anim.StartFrame)
                {
                    if (loop)
                    {
                        anim.UpdateLoop(frameDif);
                        PlayedAnimation = true;
                    }
                }
                else
                    if (currentFrame >= anim.StartFrame && currentFrame <= anim.AnimationEnd + anim.StartFrame)
                    {
                        PlayedAnimation = true;
                        // The local frame is truncated, e.g. StartFrame 10 at frame 96.1 gives 86.
                        // It is sent only while the frame lies between StartFrame and StartFrame +
                        // AnimationEnd.
                        anim.Update((int)(currentFrame - anim.StartFrame), frameDif);
                    }
            }
        }

    }
}
