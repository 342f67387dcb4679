/*
 * Holds a Vector3 animation as time-stamped keyframes and evaluates it at a whole frame number.
 * SubmitFrame collects keyframes in any order, and the first evaluation after a submission sorts
 * them into Frames. Assigning CurrentFrame finds the last keyframe at or before that time and
 * pairs it with the next one, or with the first when Loop is on. It then interpolates between them
 * and passes the result through FinalValue to Set. UpdateLoop advances a fractional clock that
 * wraps at AnimationEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public class Anim_Vector3 : IBaseAnimation
    {
        public Keyframe_Vector3[] Frames
        {
            get;
            set;
        }

        /// <summary>
        /// Length in frames of the blend from the last keyframe back to the first when Loop is on.
        /// It is also added to AnimationEnd, so keyframes ending at 100 wrap the looping clock at
        /// 150.
        /// </summary>
        public int LoopRestartTime = 50;

        public bool Loop
        {
            get;
            set;
        }

        int currentFrame;

        public int CurrentFrame
        {
            get
            {
                return currentFrame;
            }
            set
            {
                currentFrame = value;
                Update();
            }
        }

        /// <summary>
        /// Unsorted staging list filled by SubmitFrame; Optimize sorts it by time and copies it
        /// into Frames.
        /// </summary>
        List<Keyframe_Vector3> frames;

        int totalTime = 0;

        bool isOptimized = false;

        public int AnimationEnd
        {
            get
            {
                if (Loop)
                    return totalTime + LoopRestartTime;
                return totalTime;
            }
        }

        public int StartFrame
        {
            get;
            set;
        }

        public SetVector3 Set
        {
            get;
            set;
        }

        public Anim_Vector3()
        {

        }

        public Anim_Vector3(SetVector3 Set)
        {
            this.Set = Set;
        }

        public void SubmitFrame(int time, Vector3 value)
        {
            if (frames == null)
                frames = new List<Keyframe_Vector3>();
            if (time > totalTime)
                totalTime = time;
            Keyframe_Vector3 frame = new Keyframe_Vector3();
            frame.State = value;
            frame.Frame = time;
            frames.Add(frame);
            // Forces the next evaluation to re-sort, so a frame added after playback has started
            // is still found in order.
            isOptimized = false;
        }

        public bool IsOptimized
        {
            get
            {
                return isOptimized;
            }
        }

        public void Optimize()
        {
            frames.Sort(CompareKeyFrames);
            Frames = frames.ToArray();
            isOptimized = true;
        }

        int CompareKeyFrames(Keyframe_Vector3 frame1, Keyframe_Vector3 frame2)
        {
            return frame1.Frame.CompareTo(frame2.Frame);
        }

        Vector3 finalValue;

        float currentLoopFrame;

        public Vector3 FinalValue
        {
            get
            {
                return finalValue;
            }
            set
            {
                finalValue = value;
                if (Set != null)
                    Set(value);
            }
        }

        void Update()
        {
            // Lazy sort on first use or after any submission; the searches below rely on Frames
            // being in time order.
            if (Frames == null || !isOptimized)
                Optimize();

            bool isNull;
            int index;
            Keyframe_Vector3 lastFrame = FindLastKeyFrame(CurrentFrame, out isNull, out index);
            // When no keyframe lies strictly before CurrentFrame, FinalValue and Set are left
            // untouched.
            if (!isNull)
            {
                bool nextIsNull, nextIsRestart;
                Keyframe_Vector3 nextFrame = FindNextFrame(index, out nextIsNull, out nextIsRestart);

                if (nextIsNull)
                {
                    FinalValue = lastFrame.State;
                    return;
                }

                float factor;
                if (nextIsRestart) // loop
                {
                    // Example: last keyframe at 100, LoopRestartTime 50 and CurrentFrame 125 give
                    // a factor of 0.5, halfway back to the first keyframe's value.
                    factor = (float)(CurrentFrame - lastFrame.Frame) / LoopRestartTime;
                    FinalValue = lastFrame.Lerp(
                            lastFrame.State, nextFrame.State, factor);
                }
                else //normal
                {
                    // The factor runs from 1 at the last keyframe to 0 at the next, and the Lerp
                    // goes from next toward last. Keyframes at 10 and 20 with CurrentFrame 11 give
                    // (11-20)/(10-20) = 0.9, mostly the value at 10.
                    factor = (float)(CurrentFrame - nextFrame.Frame) / (lastFrame.Frame - nextFrame.Frame);
                    FinalValue = nextFrame.Lerp(
                            nextFrame.State, lastFrame.State, factor);
                }

            }
        }

        public void UpdateLoop(float frameDif)
        {
            currentLoopFrame += frameDif;
            // Subtracting keeps the overshoot: with AnimationEnd 150, a clock at 140 advanced by
            // 20 lands on 10. The AnimationEnd > 0 check stops this from spinning forever on a
            // zero-length animation.
            while (AnimationEnd > 0 && currentLoopFrame > AnimationEnd)
                currentLoopFrame -= AnimationEnd;

            int newFrame = (int)currentLoopFrame;
            if (currentFrame != newFrame)
                CurrentFrame = newFrame;
        }

        public void Update(int frame, float frameDif)
        {
            CurrentFrame = frame;
        }

        protected Keyframe_Vector3 FindLastKeyFrame(int nextTime, out bool isNull, out int index)
        {
            object isNullA = null;
            Keyframe_Vector3 nearestKeyframe = new Keyframe_Vector3();
            isNull = true;
            index = -1;
            for (int i = 0; i < Frames.Length; i++)
            {
                Keyframe_Vector3 keyFrame = Frames[i];

                // isNullA stays null until the first keyframe strictly before nextTime is found.
                // After that, any later keyframe at or before nextTime replaces it, so with sorted
                // Frames the last such one wins, and among equal times the later index wins.
                if (isNullA == null)
                {
                    if (keyFrame.Frame < nextTime)
                    {
                        index = i;
                        nearestKeyframe = keyFrame;
                        isNullA = nearestKeyframe;
                        isNull = false;
                    }
                }
                else
                    if (keyFrame.Frame <= nextTime &&
                        keyFrame.Frame >= nearestKeyframe.Frame)
                    {
                        index = i;
                        nearestKeyframe = keyFrame;
                        isNullA = keyFrame;
                    }
            }
            return nearestKeyframe;
        }

        protected Keyframe_Vector3 FindNextFrame(int index, out bool isNull, out bool isRestart)
        {
            int nextIndex = index + 1;
            if (Frames.Length > nextIndex)
            {
                isNull = false;
                isRestart = false;
                return Frames[nextIndex];
            }
            // Looping wraps the successor to the first keyframe and flags it, so Update blends
            // over LoopRestartTime instead of over the time gap.
            if (Loop)
            {
                isNull = false;
                isRestart = true;
                return Frames[0];
            }
            isNull = true;
            isRestart = false;
            return new Keyframe_Vector3();
        }
    }
}
