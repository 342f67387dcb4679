/*
 * Drives a timeline of keyframes that each hold a float callback. Frames are submitted with a time
 * and sorted on first use. Each change of the current frame finds the keyframe at or before it and
 * calls a callback with an amount and this animation. Assigning CurrentFrame triggers the
 * callbacks, whether directly, through Update(int, float) or through UpdateLoop. With Loop on, the
 * span after the last keyframe lasts LoopRestartTime frames and ramps the last keyframe's callback
 * back down before time wraps to the start.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nucleus
{
    /// <summary>
    /// An animation structured around a delegate which recieves a float and the animations which it is controlled, it can recieve any float    
    /// </summary>
    public class Anim_Delegate : IBaseAnimation
    {
        /// <summary>
        /// Length in frames of the tail that follows the last keyframe when looping. It is added to
        /// AnimationEnd and divides the fall of the last keyframe's amount from 1 to 0.
        /// </summary>
        public int LoopRestartTime = 50;

        private int currentFrame;


        /// <summary>
        /// Working list filled by SubmitFrame. The first call creates it, so Optimize and Update
        /// need at least one submitted frame. Frames holds its sorted copy.
        /// </summary>
        private List<Keyframe_Delegate> frames;

        private int totalTime;
        /// <summary>
        /// Cleared by each SubmitFrame so the next Update sorts again before searching.
        /// </summary>
        private bool isOptimized;
        /// <summary>
        /// Fractional time kept by UpdateLoop between calls, so small steps add up even though
        /// CurrentFrame is whole.
        /// </summary>
        private float currentLoopFrame;

        public Keyframe_Delegate[] Frames { get; set; }


        public bool Loop { get; set; }

        /// <summary>
        /// The setter always runs Update, so callbacks fire on every assignment, even of the same
        /// value.
        /// </summary>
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
        /// With keyframes up to frame 20 and the default LoopRestartTime of 50, this is 20 without
        /// Loop and 70 with it.
        /// </summary>
        public int AnimationEnd
        {
            get
            {
                if (Loop)
                {
                    return totalTime + LoopRestartTime;
                }
                return totalTime;
            }
        } 

        public int StartFrame { get; set; }

        public Anim_Delegate()
        {

        }

        /// <summary>
        /// Frames may be added in any order and at equal times. totalTime follows the largest time
        /// seen and starts at 0, so negative times never lower it.
        /// </summary>
        public void SubmitFrame(int time, SetFloatAnimDelegate value)
        {

            if (frames == null)
            {
                frames = new List<Keyframe_Delegate>();
            }

            if(time > totalTime)
            {
                totalTime = time;
            }

            Keyframe_Delegate keyframe_delegate = new Keyframe_Delegate();
            keyframe_delegate.Delegate = value;


            keyframe_delegate.Frame = time;
            frames.Add(keyframe_delegate);
            isOptimized = false;
        }



        public bool IsOptimized
        {
            get
            {
                return isOptimized;
            }
        }

        /// <summary>
        /// Sorts by frame number and snapshots the list into Frames, which the index-based searches
        /// need. List.Sort is not stable, so keyframes on the same frame may change order.
        /// </summary>
        public void Optimize()
        {
            frames.Sort(CompareKeyFrames);
            Frames = frames.ToArray();
            isOptimized = true;
        }

        private int CompareKeyFrames(Keyframe_Delegate frame1, Keyframe_Delegate frame2)
        {
            return frame1.Frame.CompareTo(frame2.Frame);
        }

        /// <summary>
        /// The last keyframe at or before CurrentFrame picks the case; when none is found, nothing
        /// is called.
        /// </summary>
        private void Update()
        {


            if (Frames == null)
            {
                Optimize();
            }
            if(isOptimized == false)
            {
                Optimize();
            }


            bool isNull;
            int index;
            // A keyframe is found only if one lies strictly before CurrentFrame. With keyframes at
            // 0 and 20, frame 0 calls nothing, while frame 20 finds the keyframe at 20.
            Keyframe_Delegate lastKeyFrame = FindLastKeyFrame(CurrentFrame, out isNull, out index);

            if(!isNull)
            {
                bool isNull2;
                bool reset;
                Keyframe_Delegate nextFrame = FindNextFrame(index, out isNull2, out reset);

                // Past the last keyframe without Loop, its callback is held at 1.
                if(isNull2)
                {
                        if (lastKeyFrame.Delegate != null)
                        {
                            lastKeyFrame.Delegate(1, this);
                        }
                }
                else
                {
                    // Looping tail: with the last keyframe at 20 and LoopRestartTime 50, frame 20
                    // gives 1, frame 45 gives 0.5 and frame 70 gives 0, so the value eases back
                    // before the wrap.
                    if (reset)
                    {
                        if (lastKeyFrame.Delegate != null)
                        {
                            float amount = 1 - ((float)CurrentFrame - (float)lastKeyFrame.Frame) / (float)(LoopRestartTime);
                            lastKeyFrame.Delegate(amount, this);
                        }
                    }
                    else
                    {
                        if(nextFrame.Delegate != null)
                        {
                            // Amount rises from 0 at the last keyframe to 1 at the next; last 0,
                            // next 20, frame 5 gives 0.25. Of keyframes on the same frame the last
                            // is taken, so the next one lies later.
                            float amount = 1 - ((float)CurrentFrame - (float)nextFrame.Frame) / ((float)lastKeyFrame.Frame - (float)nextFrame.Frame);
                            nextFrame.Delegate(amount, this);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Adds frameDif to the running time, wraps it, and assigns CurrentFrame only when the
        /// whole part changes, so the same frame does not fire its callbacks twice.
        /// </summary>
        public void UpdateLoop(float frameDif)
        {
            currentLoopFrame += frameDif;
            // Wraps time into the loop length; a zero AnimationEnd leaves it unwrapped.
            while (AnimationEnd > 0 && currentLoopFrame > AnimationEnd)
            {
                currentLoopFrame -= AnimationEnd;
            }
            // With AnimationEnd 70, a time of 68 plus a step of 5 gives 73, which wraps to 3 and
            // sets frame 3.
            int calc = (int)(currentLoopFrame);
            if (currentFrame != calc)
            {
                CurrentFrame = calc;
            }

        }


        /// <summary>
        /// Sets the frame directly; frameDif is not used here.
        /// </summary>
        public void Update(int frame, float frameDif)
        {
            CurrentFrame = frame;
        }

        /// <summary>
        /// Keeps the latest keyframe not after nextTime, but the first one taken must lie strictly
        /// before it. The index returned is its position in the sorted Frames.
        /// </summary>
        protected Keyframe_Delegate FindLastKeyFrame(int nextTime, out bool isNull, out int index)
        {
            object lastKeyFrame = null;
            Keyframe_Delegate returnStruct = default(Keyframe_Delegate);

            isNull = true;
            index = -1;

            for (int i = 0; i < Frames.Length; i++)
            {
                var frame = Frames[i];

                if (lastKeyFrame == null)
                {
                    if (frame.Frame < nextTime)
                    {
                        index = i;
                        returnStruct = frame;
                        lastKeyFrame = returnStruct;
                        isNull = false;
                    }
                }
                else
                {
                    if (frame.Frame <= nextTime && frame.Frame >= returnStruct.Frame)
                    {
                        index = i;
                        returnStruct = frame;
                        lastKeyFrame = frame;
                    }
                }
            }

            return returnStruct;
        }

        /// <summary>
        /// Returns the keyframe after index. At the end it wraps to the first keyframe with
        /// isRestart set when Loop is on, and otherwise reports isNull.
        /// </summary>
        protected Keyframe_Delegate FindNextFrame(int index, out bool isNull, out bool isRestart)
        {
            int next = index + 1;
            if (Frames.Length > next)
            {
                isNull = false;
                isRestart = false;
                return Frames[next];
            }
            if (Loop)
            {
                isNull = false;
                isRestart = true;
                return Frames[0];
            }
            isNull = true;
            isRestart = false;
            return default(Keyframe_Delegate);
        }
    }
}
