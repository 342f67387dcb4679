/*
 * Plays a Vector2 animation from keyframes. SubmitFrame gathers time and value pairs in any order,
 * and Optimize sorts them into Frames. Each change of CurrentFrame interpolates between the key at
 * or before that time and the one after it, passing the result through FinalValue to the Set
 * callback. UpdateLoop advances a fractional clock that wraps at AnimationEnd.
 */
#region usings
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
#endregion
namespace Nucleus
{
    public class Anim_Vector2 : IBaseAnimation
    {
        #region properties
        private int currentFrame;
        public int CurrentFrame
        {
            get { return currentFrame; }
            // Each assignment reruns the keyframe search and may invoke Set, even when the frame
            // number is unchanged.
            set { currentFrame = value; Update(); }
        }

        public int AnimationEnd
        {
            // With the last key at 200 and the default LoopRestartTime of 50, this is 250 when
            // looping and 200 otherwise.
            get
            {
                if (!this.Loop)
                    return this.totalTime;
                return (this.totalTime + this.LoopRestartTime);
            }
        }

        public int LoopRestartTime = 50;
        public int StartFrame { get; set; }
        public Keyframe_Vector2[] Frames { get; set; }
        public bool Loop { get; set; }
        public SetVector2 Set { get; set; }
        #endregion

        private List<Keyframe_Vector2> frames;
        private int totalTime;
        private bool isOptimized = false;
        private Vector2 finalValue;
        private float currentLoopFrame;

        #region constructors
        public Anim_Vector2()
        {
        }

        public Anim_Vector2(SetVector2 Set)
        {
            this.Set = Set;
        }
        #endregion
        #region methods
        public void SubmitFrame(int time, Vector2 value)
        {
            if (this.frames == null) this.frames = new List<Keyframe_Vector2>();
            // totalTime keeps the largest time submitted so far, so keys may arrive out of order.
            if (time > this.totalTime) this.totalTime = time;
            Keyframe_Vector2 frame = new Keyframe_Vector2();
            frame.State = value;
            frame.Frame = time;
            this.frames.Add(frame);
            this.isOptimized = false;
        }

        public bool IsOptimized
        {
            get { return this.isOptimized; }
        }

        public void Optimize()
        {
            // Needs at least one SubmitFrame call, since that call creates the list. List.Sort is
            // unstable, so keys with equal times may change order.
            this.frames.Sort(this.CompareKeyFrames);
            this.Frames = this.frames.ToArray();
            this.isOptimized = true;
        }

        private int CompareKeyFrames(Keyframe_Vector2 frame1, Keyframe_Vector2 frame2)
        {
            return frame1.Frame.CompareTo(frame2.Frame);
        }

        public Vector2 FinalValue
        {
            get { return this.finalValue; }
            set
            {
                this.finalValue = value;
                
                if (this.Set != null) this.Set(value);
            }
        }

        private void Update()
        {
            if (this.Frames == null || !this.isOptimized) this.Optimize();

            bool isNull;
            int index;
            // With Frames sorted, this returns the last key at or before the current time. If no
            // key lies strictly before it, isNull stays true and FinalValue keeps its earlier
            // value.
            Keyframe_Vector2 lastKeyFrame = this.FindLastKeyFrame(this.CurrentFrame, out isNull, out index);

            if (!isNull)
            {
                bool nextIsNull, restart;
                Keyframe_Vector2 nextFrame = this.FindNextFrame(index, out nextIsNull, out restart);

                if (nextIsNull)
                {
                    this.FinalValue = lastKeyFrame.State;
                }
                else if (restart)
                {
                    // Blends from the last key toward the first. With the last key at 200 and
                    // LoopRestartTime 50, frame 225 gives 25 / 50 = 0.5.
                    float amount = ((float)this.CurrentFrame - lastKeyFrame.Frame) / ((float)this.LoopRestartTime);
                    this.FinalValue = lastKeyFrame.Lerp(lastKeyFrame.State, nextFrame.State, amount);
                }
                else
                {
                    // Amount is 1 at the last key and 0 at the next. With keys at 100 and 200,
                    // frame 120 gives (120 - 200) / (100 - 200) = 0.8. Because Frames is sorted,
                    // the next key lies after the frame, so the divisor is not zero.
                    float amount = ((float)this.CurrentFrame - nextFrame.Frame) / ((float)lastKeyFrame.Frame - nextFrame.Frame);
                    this.FinalValue = nextFrame.Lerp(nextFrame.State, lastKeyFrame.State, amount);
                }
            }
        }

        public void UpdateLoop(float frameDif)
        {
            this.currentLoopFrame += frameDif;
            // Wraps by whole AnimationEnd spans and keeps the fraction: with an end of 250, a
            // clock of 240 plus 20 is 260, which becomes 10. This also wraps when Loop is off, and
            // an AnimationEnd of 0 skips wrapping.
            while (this.AnimationEnd > 0 && this.currentLoopFrame > this.AnimationEnd)
            {
                this.currentLoopFrame = this.currentLoopFrame - this.AnimationEnd;
            }
            int frame = (int)this.currentLoopFrame;
            if (this.currentFrame != frame)
            {
                this.CurrentFrame = frame;
            }
        }

        public void Update(int frame, float frameDif)
        {
            this.CurrentFrame = frame;
        }

        protected Keyframe_Vector2 FindLastKeyFrame(int nextTime, out bool isNull, out int index)
        {
            // look marks whether a key has been found yet. The first pick needs a time strictly
            // before nextTime, while later picks accept any time up to it.
            object look = null;
            Keyframe_Vector2 currentKeyFrame = new Keyframe_Vector2();
            isNull = true;
            index = -1;

            for (int i = 0; i < this.Frames.Length; i++)
            {
                Keyframe_Vector2 frame = this.Frames[i];
                if (look == null)
                {
                    if (frame.Frame < nextTime)
                    {
                        index = i;
                        currentKeyFrame = frame;
                        look = currentKeyFrame;
                        isNull = false;
                    }
                }
                else
                {
                    if (frame.Frame <= nextTime && frame.Frame >= currentKeyFrame.Frame)
                    {
                        index = i;
                        currentKeyFrame = frame;
                        look = frame;
                    }
                }
            }
            return currentKeyFrame;
        }

        protected Keyframe_Vector2 FindNextFrame(int index, out bool isNull, out bool isRestart)
        {
            // Past the last key, Loop wraps to the first key and flags a restart; otherwise isNull
            // reports that there is no next key.
            int nextIndex = index + 1;
            if (this.Frames.Length > (nextIndex))
            {
                isNull = false;
                isRestart = false;
                return this.Frames[nextIndex];
            }
            else if (this.Loop)
            {
                isNull = false;
                isRestart = true;
                return this.Frames[0];
            }
            else
            {
                isNull = true;
                isRestart = false;
                return new Keyframe_Vector2();
            }
        }

        #endregion


    }
}
