/*
 * Drives a frame counter from elapsed game time. Update adds a fractional amount to
 * CurrentFloatFrame while Playing, where that amount is elapsed milliseconds divided by the
 * milliseconds per frame that FramesPerSecond derives. Play, Pause, Stop and Restart only toggle
 * Playing and reset to StartFrame. CurrentFrame holds the whole-number part of CurrentFloatFrame.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
	public class DefaultAnimationManager : BaseControl, IAnimationManager
	{

		[NSerialize]
		public virtual int FramesPerSecond 
		{
			get { return this.framesPerSecond; }
			// Keeps millisecondsPerFrame in step: 60 gives about 16.67. At zero the float division
			// gives infinity, so later FrameDifference values come out as zero.
			set {
				this.framesPerSecond = value;
				this.millisecondsPerFrame = (1f / this.FramesPerSecond) * 1000;
			}
		}
		[NSerialize]
		public int StartFrame { get; set; }
		[NSerialize]
		public bool Playing { get; set; }
		[NSerialize]
		public int CurrentFrame 
		{
			get { return this.currentFrame; }
			set { this.currentFrame = value; this.SetCurrentFrame((float)value); }
		}

		[NSerialize]
		public float CurrentFloatFrame { get; protected set; }
		[NSerialize]
		public float FrameDifference { get; protected set; }

		private int framesPerSecond;

		private float millisecondsPerFrame;
		private int currentFrame;

		public virtual void Play()
		{
			this.Playing = true;
		}
		public virtual void Pause()
		{
			this.Playing = false;
		}
		public virtual void Stop()
		{
			this.Playing = false;
			this.CurrentFrame = this.StartFrame;
            this.FrameDifference = 0;
		}
		public virtual void Restart()
		{
			this.Stop();
			this.Play();
		}

		public DefaultAnimationManager()
		{
			this.FramesPerSecond = 60;
		}

		public virtual void Dispose()
		{
			this.Stop();
		}
		public void Reset()
		{
			this.FramesPerSecond = 60;
			this.Stop();
		}

		public virtual void SetCurrentFrame(float frame)
		{
			// FrameDifference is refreshed only when GameTime exists, so a frame set before the
			// first tick keeps the previous difference.
			if(Core.Instance.GameTime != null)
			{
				this.FrameDifference = (float)Core.Instance.GameTime.ElapsedGameTime.TotalMilliseconds / this.millisecondsPerFrame;
			}

			this.currentFrame = (int)frame;
			this.CurrentFloatFrame = frame;
		}

		public override void Update()
		{
			base.Update();

			if (this.Playing)
			{
				var dt = Core.Instance.GameTime.ElapsedGameTime;
				if (dt.Milliseconds != 0)
				{
					// At 60 frames per second, 33.3 elapsed milliseconds give FrameDifference 2,
					// so CurrentFloatFrame 3.5 becomes 5.5 and CurrentFrame becomes 5.
					this.FrameDifference = (float)Core.Instance.GameTime.ElapsedGameTime.TotalMilliseconds /
						 this.millisecondsPerFrame;
					this.CurrentFloatFrame += this.FrameDifference;
					this.currentFrame = (int)this.CurrentFloatFrame;
				}
			}
		}
	}
}
