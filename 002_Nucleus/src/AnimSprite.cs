using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Nucleus
{
    /// <summary>
    /// Animates sprites using keyframe's.
    /// </summary>
    public class AnimSprite : IBaseAnimation
    {
		/// <summary>
		/// The current frame.
		/// </summary>
		int currentFrame = 0;

        #region Properties

        /// <summary>
        /// The sprite that's being animated.
        /// </summary>
        public ISprite Sprite;

        /// <summary>
        /// The keyframes of the sprite.
        /// </summary>
        public KeyframeSprite[] Frames { get; set; }

        /// <summary>
        /// Private list of keyframes used for triming.
        /// </summary>
        private List<KeyframeSprite> frames;

        /// <summary>
        /// Does this animation loop.
        /// After the animation ends it goes back to time 0.
        /// </summary>
        public bool Loop { get; set; }

        /// <summary>
        /// The amount of time in frames 
        /// after an animation ends before restarting?
        /// </summary>
        public int LoopRestartTime = 50;

        /// <summary>
        /// The set the current frame the animation is on.
        /// </summary>
        public int CurrentFrame
        {
            set
            {
                currentFrame = value;
				// Assigning a frame immediately pushes the keyframe values into Sprite, so Sprite
				// must be set first.
				Update();
            }
            get
            {
                return currentFrame;
            }
        }

        /// <summary>
        /// The total time of the animation based on the frames.
        /// </summary>
        private int totalTime;

        /// <summary>
        /// The total animation time in frames.
        /// </summary>
        public int AnimationEnd
        {
            get
            {
                // The extra LoopRestartTime frames are the span used to blend from the last
                // keyframe back to the first, e.g. last keyframe at 100 with 50 gives 150.
                if (Loop)
                    return totalTime + LoopRestartTime;
                return totalTime;
            }
        }

        /// <summary>
        /// The starting frame of the animation.
        /// Frames that come before this are not updated.
        /// </summary>
        public int StartFrame { get; set; }

        /// <summary>
        /// True if the keyframes are optimized.
        /// </summary>
        private bool isOptimized;        
        #endregion

        #region Constructors
        public AnimSprite()
        {

        }

        public AnimSprite(ISprite sprite)
        {
            Sprite = sprite;
        }
        #endregion

        #region Optimization Methods
        /// <summary>
        /// Adds another key-frame to the keyframes list.
        /// </summary>
        /// <param name="frame">The key-frame.</param>
        public void SubmitFrame(KeyframeSprite frame)
        {
            if (frames == null) {
                frames = new List<KeyframeSprite>();
            }
            // totalTime only grows; it tracks the highest keyframe time submitted.
            if (frame.Frame > totalTime)
            {
                totalTime = frame.Frame;
            }
			frames.Add (frame);
            // Any new frame forces a re-sort on the next Update.
            isOptimized = false;
        }

        /// <summary>
        /// Gets if the keyframes of this animation are optimized.
        /// </summary>
        public bool IsOptimized
        {
            get { return isOptimized; }
        }

        /// <summary>
        /// Optimize the animation.
        /// </summary>
        public void Optimize()
        {
            // Throws if SubmitFrame was never called, since frames is still null.
            frames.Sort (CompareKeyFrames);
            Frames = frames.ToArray ();
            isOptimized = true;
        }

        /// <summary>
        /// Custom key frame sorting method.
        /// </summary>
        /// <param name="frame1">The first frame.</param>
        /// <param name="frame2">The second frame.</param>
        /// <returns>The value computed by frame1 frame2.</returns>
        private int CompareKeyFrames(KeyframeSprite frame1, KeyframeSprite frame2)
        {
            return frame1.Frame.CompareTo(frame2.Frame);
        }
        #endregion

        /// <summary>
        /// Update the sprite for the current frame.
        /// </summary>
        private void Update()
        {
            // Sorting happens lazily here, so frames can be submitted in any order.
            if ((Frames == null) || (!isOptimized))
            {
                Optimize();
            }
            bool isNull;
            int i;
            KeyframeSprite keyFrame = FindLastKeyFrame(CurrentFrame, out isNull, out i);

            // last should not be null under normal circumstances
            if (!isNull)
            {
                bool isNull2;
				bool isRestart;
                KeyframeSprite nextFrame = FindNextFrame (i, out isNull2, out isRestart);
    
                // this is the last frame, which means the animation should end
                if (isNull2)
                {
                    // Past the last keyframe without looping, the last keyframe's set values are
                    // applied unblended.
                    if (keyFrame.BoundsRectangle.HasValue)
                    {
                        Sprite.Bounds = keyFrame.BoundsRectangle.Value;
                    }
                    if (keyFrame.BoundsRectangleColor.HasValue)
                    {
                        Sprite.BoundsRectangleColor = keyFrame.BoundsRectangleColor.Value;
                    }
                    if (keyFrame.Color.HasValue)
                    {
                        Sprite.Color = keyFrame.Color.Value;
                    }
                    if (keyFrame.Position.HasValue)
                    {
                        Sprite.Position = keyFrame.Position.Value;
                    }
                    if (keyFrame.RotationAngle.HasValue)
                    {
                        Sprite.RotationAngle = keyFrame.RotationAngle.Value;
                    }
                    if (keyFrame.Shadow.HasValue)
                    {
                        Sprite.Shadow = keyFrame.Shadow.Value;
                    }
                    if (keyFrame.SourceRectangle.HasValue)
                    {
                        Sprite.SourceRectangle = keyFrame.SourceRectangle.Value;
                    }
                    if (keyFrame.Text != null)
                    {
                        Sprite.Text = keyFrame.Text;
                    }
                }
                else
                {
					// loop restart
					if (isRestart) {
						// Blends from the last keyframe toward frame 0 over LoopRestartTime, e.g.
						// last at 100, current 125, restart 50 gives 0.5.
						float amount = (float)(CurrentFrame - keyFrame.Frame) / (float)(LoopRestartTime);
						LerpSprite (amount, keyFrame, nextFrame);
					} else {
						// The arguments are reversed, so amount runs from next toward key: key 10,
						// next 20, current 12 gives (12 - 20) / (10 - 20) = 0.8, which is 0.2 of
						// the way from key to next.
						float amount = (float)(CurrentFrame - nextFrame.Frame) / (float)(keyFrame.Frame - nextFrame.Frame);
						LerpSprite(amount, nextFrame, keyFrame);
					}                    
                }
            }            
        }

        /// <summary>
        /// Lerp all the non-null values in the sprite.
        /// </summary>
        /// <param name="amount">The amount</param>
        /// <param name="last">The last keyframe</param>
        /// <param name="next">The next keyframe</param>
        protected void LerpSprite(float amount, KeyframeSprite last, KeyframeSprite next)
        {
            // A property only changes when both keyframes set it; otherwise the sprite keeps its
            // current value.
            if(last.BoundsRectangle.HasValue && 
                next.BoundsRectangle.HasValue)
            {
                Rectangle lastRect = last.BoundsRectangle.Value;
                Rectangle nextRect = next.BoundsRectangle.Value;
                Sprite.Bounds = RectangleUtil.Lerp(lastRect, nextRect, amount);
            }
            if (last.BoundsRectangleColor.HasValue &&
                next.BoundsRectangleColor.HasValue)
            {
                Color lastColor = last.BoundsRectangleColor.Value;
                Color nextColor = next.BoundsRectangleColor.Value;
                Sprite.BoundsRectangleColor = Color.Lerp(lastColor, nextColor, 
                    amount);
            }
            if (last.Color.HasValue &&
                next.Color.HasValue)
            {
                Color lastColor = last.Color.Value;
                Color nextColor = next.Color.Value;
                Sprite.Color = Color.Lerp(lastColor, nextColor,
                    amount);
            }
            if (last.Position.HasValue &&
                next.Position.HasValue)
            {
                Vector2 lastPos = last.Position.Value;
                Vector2 nextPos = next.Position.Value;
                Sprite.Position = Vector2Util.Lerp(lastPos, nextPos, amount);
            }
            if (last.RotationAngle.HasValue &&
                next.RotationAngle.HasValue)
            {
                float lastAngle = last.RotationAngle.Value;
                float nextAngle = next.RotationAngle.Value;
                Sprite.RotationAngle = FloatUtil.Lerp(lastAngle, nextAngle, amount);
            }
            if (last.Shadow.HasValue &&
                next.Shadow.HasValue)
            {
                int lastShadow = last.Shadow.Value;
                int nextShadow = next.Shadow.Value;
                // The blended shadow is truncated toward zero.
                Sprite.Shadow = (int)FloatUtil.Lerp(lastShadow, nextShadow, amount);
            }
            if (last.SourceRectangle.HasValue &&
                next.SourceRectangle.HasValue)
            {
                Rectangle lastRect = last.SourceRectangle.Value;
                Rectangle nextRect = next.SourceRectangle.Value;
                Sprite.SourceRectangle = RectangleUtil.Lerp(lastRect, nextRect, amount);
            }
            if (last.Text != null &&
                next.Text != null)
            {
                // Text is not blended; it switches to the next keyframe's text.
                Sprite.Text = next.Text;
            }
        }

        /// <summary>
        /// Finds the latest keyframe at or before the given time.
        /// </summary>
        /// <param name="nextTime">The time in frames.</param>
        /// <param name="isNull">True if no keyframe was found.</param>
        /// <param name="index">The index of the found keyframe.</param>
        protected KeyframeSprite FindLastKeyFrame(int nextTime, out bool isNull, out int index)
        {
			object result = null;
            KeyframeSprite oldKeyFrame = new KeyframeSprite();
            isNull = true;
            index = -1;
            for (int i = 0; i < Frames.Length; i++)
            {
                KeyframeSprite keyFrame = Frames[i];
                if (result == null)
                {
                    // The first match must be strictly before nextTime, so at or before the
                    // earliest keyframe nothing is found and Update changes nothing.
                    if (keyFrame.Frame < nextTime)
                    {
                        index = i;
                        oldKeyFrame = keyFrame;
						result = oldKeyFrame;
                        isNull = false;
                    }
                }
                else if (keyFrame.Frame <= nextTime)
                {
                    // >= takes the last of several keyframes sharing the same frame, so the next
                    // one lies later.
                    if (keyFrame.Frame >= oldKeyFrame.Frame)
                    {
                        index = i;
                        oldKeyFrame = keyFrame;
                        result = keyFrame;
                    }
                }
            }
            // When nothing is found this is a default keyframe and index stays -1.
            return oldKeyFrame;
        }        

        protected KeyframeSprite FindNextFrame(int index, out bool isNull, out bool isRestart) 
        {
            int newIndex = index + 1;
            if (Frames.Length > newIndex) {				
                isNull = false;
				isRestart = false;
				return Frames [newIndex];
            }
			// When looping, the frame after the last wraps to the first and is flagged as a
			// restart.
			if (Loop) {				
				isNull = false;
				isRestart = true;
				return Frames [0];			
			}
			isNull = true;
			isRestart = false;
			return new KeyframeSprite();
        } 

        /// <summary>
        /// Updats the loop.
        /// </summary>
        /// <param name="frameDif">Frame dif.</param>
        public void UpdateLoop(float frameDif)
        {
            // Fractional frame steps accumulate so slow rates still advance over several calls.
            currentLoopFrame += frameDif;
            // A zero AnimationEnd leaves it unwrapped; e.g. end 150, 149.5 + 2 = 151.5 wraps to
            // 1.5, frame 1.
            while (AnimationEnd > 0 && currentLoopFrame > AnimationEnd) {
                currentLoopFrame -= AnimationEnd;
            }
            int cur = (int)currentLoopFrame; 
            // Only assigning on an integer change avoids re-running Update for the same frame.
            if (currentFrame != cur) {
                CurrentFrame = cur;
            }
        }        
        /// <summary>
        /// Update the animSprite.
        /// </summary>
        /// <param name="frame">Current Frame.</param>
        /// <param name="frameDif">Frame difference.</param>
        public void Update(int frame, float frameDif)
        {
            // The frame is used as given, with no wrapping.
            CurrentFrame = frame;
        }

        private float currentLoopFrame;
    }
}
