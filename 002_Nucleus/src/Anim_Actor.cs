/*
 * Plays back a keyframed transform animation for one actor and turns it into a World matrix built
 * from scale, rotation and translation. Keyframes can be submitted in any order and are sorted
 * into the Frames array the first time a frame is evaluated after a change. Setting CurrentFrame
 * finds the latest keyframe at or before that time and the one after it, then blends between them.
 * When looping, the last keyframe blends back to the first over LoopRestartTime extra time units.
 * UpdateLoop advances and wraps a fractional clock, while Update(int, float) sets the frame
 * directly and fires the OnEndFrame callbacks near the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Nucleus {
    public class Anim_Actor : IBaseAnimation {
        public Keyframe_Actor[] Frames { get; protected set; }
        public bool Loop { get; set; }
        /// <summary>
        /// Every set re-evaluates World at once, even when the value is unchanged.
        /// </summary>
        public int CurrentFrame { get { return currentFrame; } set { currentFrame = value; Update(); } }

        public Matrix World;
        /// <summary>
        /// Fallback source for scale and translation whenever a keyframe leaves them null.
        /// </summary>
        public Matrix WorldStarted;

        private int currentFrame;
        private List<Keyframe_Actor> frames;
        /// <summary>
        /// Largest keyframe time submitted so far; it never shrinks, since frames are only ever
        /// added.
        /// </summary>
        private int totalTime;
        /// <summary>
        /// Invoked in list order by Update(int, float) on every call that reaches AnimationEnd, so
        /// they can fire more than once.
        /// </summary>
        public List<Action<Anim_Actor>> OnEndFrame = new List<Action<Anim_Actor>>();
        private bool isOptimized;
        /// <summary>
        /// With Loop set, the extra LoopRestartTime leaves room to blend from the last keyframe
        /// back to the first; e.g. a last frame at 100 gives an end of 150.
        /// </summary>
        public int AnimationEnd { 
            get {
                if(Loop)
                    return totalTime + LoopRestartTime;
                else
                    return totalTime;
            }
        }
        public int StartFrame { get; set; }
        public int LoopRestartTime = 50;

        public Anim_Actor() {

        }

        /// <summary>
        /// World equals world until the first evaluation overwrites it.
        /// </summary>
        public Anim_Actor(Matrix world) {
            WorldStarted = world;
            this.World = world;
        }

        public void SubmitFrame(Vector3? translation, Vector3? orientation, Vector3? Scale, int Time) {
            Keyframe_Actor frame = new Keyframe_Actor(translation, orientation, Scale, Time);
            SubmitFrame(frame);
        }

        public void SubmitFrame(Keyframe_Actor frame) {
            if(frames == null)
                frames = new List<Keyframe_Actor>();

            if(frame.Frame > totalTime)
                totalTime = frame.Frame;

            frames.Add(frame);
            // Forces the next evaluation to re-sort, so that Frames includes this keyframe.
            isOptimized = false;
        }

        public bool IsOptimized { get { return isOptimized; } }

        public void Optimize() {
            // Sorting by time is required, because FindNextFrame treats the next array index as
            // the next keyframe in time.
            frames.Sort(CompareKeyFrames);
            Frames = frames.ToArray();
            isOptimized = true;
        }

        int CompareKeyFrames(Keyframe_Actor frame1, Keyframe_Actor frame2) {
            return frame1.Frame.CompareTo(frame2.Frame);
        }

        private void Update() {
            if(Frames == null || !isOptimized) {
                Optimize();
            }

            bool isNull;
            int index;
            // Example: keyframes at 0, 10 and 20 with time 15 give last at 10 (index 1) and next
            // at 20.
            Keyframe_Actor last = FindLastKeyFrame(CurrentFrame, out isNull, out index);

            // When no keyframe qualifies, World keeps its previous value.
            if(!isNull) {
                bool nextIsNull, isRestart;
                Keyframe_Actor next = FindNextFrame(index, out nextIsNull, out isRestart);

                // Past the final keyframe of a non-looping animation, the pose holds at that
                // keyframe; null scale and translation come from WorldStarted, and a null
                // orientation stays zero.
                if(nextIsNull) {
                    World = Matrix.Identity;

                    Vector3 scale = Vector3.One;
                    Vector3 orientation = Vector3.Zero;
                    Vector3 translation = Vector3.One;

                    if(last.Scale != null)
                        scale = last.Scale.Value;
                    else
                        scale = WorldStarted.GetScale();

                    if(last.Orientation != null)
                        orientation = last.Orientation.Value;

                    if(last.Translation != null)
                        translation = last.Translation.Value;
                    else
                        translation = WorldStarted.GetPosition();

                    World = Matrix.CreateScale(scale) * MatrixUtil.CreateRotation(orientation) * Matrix.CreateTranslation(translation);

                    return;
                }

                if(isRestart) {
                    // Blends from the final keyframe toward the first; e.g. last at 100, time 125
                    // and LoopRestartTime 50 give 0.5.
                    float amount = (CurrentFrame - last.Frame) / (float)LoopRestartTime;
                    LerpWorldObject(amount, last, next);
                    return;
                }
                else {
                    // Fraction measured from next back toward last, which is why the arguments are
                    // passed swapped; e.g. last 10, next 20 and time 12 give (12-20)/(10-20) = 0.8
                    // from next toward last, which is 0.2 past last.
                    float amount = (CurrentFrame - next.Frame) / (float)(last.Frame - next.Frame);

                    LerpWorldObject(amount, next, last);
                    return;
                }
            }
        }

        /// <summary>
        /// Blends from the first keyframe argument toward the second by amount. Scale and
        /// translation fall back to WorldStarted unless both keyframes set them, and orientation
        /// stays zero unless both set it, in which case it is blended with Vector3.Lerp.
        /// </summary>
        protected void LerpWorldObject(float amount, Keyframe_Actor last, Keyframe_Actor next) {

            World = Matrix.Identity;

            Vector3 scale = Vector3.One;
            Vector3 orientation = Vector3.Zero;
            Vector3 translation = Vector3.One;

            if(last.Scale != null && next.Scale != null) {
                Vector3 t = last.Scale.Value;
                Vector3 l = next.Scale.Value;

                scale = Vector3Util.Lerp(t, l, amount);
            }
            else {
                scale = WorldStarted.GetScale();
            }

            if(last.Orientation != null && next.Orientation != null) {

                Vector3 t = last.Orientation.Value;
                Vector3 l = next.Orientation.Value;
                orientation = Vector3.Lerp(t, l, amount);
            }
            if(last.Translation != null && next.Translation != null) {
                Vector3 t = last.Translation.Value;
                Vector3 l = next.Translation.Value;

                translation = Vector3Util.Lerp(t, l ,amount);
            }
            else {
                translation = WorldStarted.GetPosition();
            }

            World = Matrix.CreateScale(scale) * MatrixUtil.CreateRotation(orientation) * Matrix.CreateTranslation(translation);
        }

        /// <summary>
        /// Advances a fractional clock by frameDif and wraps it into the animation length.
        /// CurrentFrame is reassigned only when the integer part changes, so sub-frame steps do not
        /// recompute World.
        /// </summary>
        public void UpdateLoop(float frameDif) {

            if(AnimationEnd > 0) {

                currentLoopFrame += frameDif;

                // Wraps only while strictly past the end; e.g. with an end of 150, a clock of 140
                // plus 20 gives 160 and then 10.
                while(currentLoopFrame > AnimationEnd) {
                    currentLoopFrame -= AnimationEnd;
                }

                int cur = (int)currentLoopFrame;

                if(currentFrame != cur)
                    this.CurrentFrame = cur;
            }
        }

        private float currentLoopFrame;

        public void Update(int frame, float frameDif) {

            CurrentFrame = frame;

            // Callbacks fire whenever this step would reach or pass the end, so a caller that
            // keeps passing end frames triggers them again.
            if(frame + frameDif >= AnimationEnd) {
                for(int i = 0; i < OnEndFrame.Count; i++) {
                    OnEndFrame[i](this);
                }
            }
        }

        /// <summary>
        /// Scans all of Frames. The first candidate must lie strictly before nextTime, and later
        /// ones replace it when they are at or before nextTime and no earlier than the current
        /// pick, so with sorted frames the latest qualifying keyframe wins. index is -1 and isNull
        /// true when nothing qualifies, e.g. time 0 with the first keyframe at 0.
        /// </summary>
        protected Keyframe_Actor FindLastKeyFrame(int nextTime, out bool isNull, out int index) {
            object mat = null;
            Keyframe_Actor frame = null;

            isNull = true;
            index = -1;

            for(int i = 0; i < Frames.Length; i++) {
                Keyframe_Actor f = Frames[i];

                if(mat == null) {
                    if(f.Frame < nextTime) {
                        index = i;
                        frame = f;
                        mat = frame;
                        isNull = false;
                    }
                    continue;
                }

                if(f.Frame <= nextTime && f.Frame >= frame.Frame) {
                    index = i;
                    frame = f;
                    mat = f;
                }
            }

            return frame;
        }

        /// <summary>
        /// Returns the following array entry. Past the end it wraps to Frames[0] and sets isRestart
        /// when looping; otherwise it returns null and sets isNull.
        /// </summary>
        protected Keyframe_Actor FindNextFrame(int index, out bool isNull, out bool isRestart) {
            int nextIndex = index + 1;

            if(Frames.Length > nextIndex) {
                isNull = false;
                isRestart = false;

                return Frames[nextIndex];
            }
            else {
                if(Loop) {
                    isNull = false;
                    isRestart = true;

                    return Frames[0];
                }

                isNull = true;
                isRestart = false;

                return null;
            }
        }
    }
}
