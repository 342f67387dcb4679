/*
 * Counts elapsed game seconds once Start has been called and, each time the running total exceeds
 * TimeInterval, invokes every callback in CallEvent with the timer itself, then resets the total
 * and increments Count.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public class TimerEvent : EventBase
    {
        private bool started;
        private float currentTime;

        public TimerEvent(float timeInterval, int repeat, bool isInfinite)
        {
            this.TimeInterval = timeInterval;
            this.Repeat = repeat;
            this.IsInfinite = isInfinite;
            this.CallEvent = new List<System.Action<TimerEvent>>();
        }

        /// <summary>
        /// Repeat of zero and not infinite means the timer fires once and then removes itself.
        /// </summary>
        public TimerEvent(float timeInterval)
            : this(timeInterval, 0, false)
        {

        }

        public TimerEvent(float timeInterval, int repeat)
            : this(timeInterval, repeat, false)
        {

        }

        public override void Update()
        {

            if (started)
            {
                currentTime += Core.Instance.GameTime.ElapsedSeconds();

                // The comparison is strict and the total resets to zero, so any overshoot is
                // dropped: with a 1.0 second interval and 0.4 second frames it fires on the third
                // frame at 1.2, and the extra 0.2 is lost.
                if (currentTime > TimeInterval)
                {
                    // Callbacks run in list order, and each one can read Count before it is
                    // incremented for this firing.
                    for (int x = 0; x < CallEvent.Count; x++)
                    {
                        CallEvent[x](this);
                    }

                    currentTime = 0;
                    this.Count++;
                }

                // A timer that is not infinite removes itself after Repeat firings, or after its
                // first firing when Repeat is zero. This check runs on every started frame,
                // including frames that did not fire.
                if (IsInfinite == false)
                {
                    if (Repeat == 0)
                    {
                        if (Count > 0)
                        {
                            Core.Instance.EventManager.Remove<TimerEvent>(this);
                        }
                    }
                    else if (Count >= Repeat)
                    {
                        Core.Instance.EventManager.Remove<TimerEvent>(this);
                    }
                }
            }


            // The base update runs every frame, whether or not the timer has been started.
            base.Update();
        }

        public float TimeInterval { get; set; }

        public int Repeat { get; set; }

        public int Count { get; protected set; }

        public bool IsInfinite { get; set; }

        /// <summary>
        /// Until this is called, Update neither accumulates time nor fires callbacks nor removes
        /// the timer.
        /// </summary>
        public void Start()
        {
            started = true;
        }

        public List<Action<TimerEvent>> CallEvent { get; set; }
    }
}
