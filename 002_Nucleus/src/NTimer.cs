using System.Threading;

namespace Nucleus
{
    /// <summary>
    /// A control that raises Tick each time Interval milliseconds of game time pass while it is
    /// enabled and updated. With AsyncEvents the Tick handlers run on a pool thread instead of
    /// inside Update.
    /// </summary>
    public class NTimer : BaseControl
    {
        private float elapsed;

        /// <summary>
        /// Milliseconds between ticks.
        /// </summary>
        public int Interval { get; set; }

        /// <summary>
        /// When true, Tick is raised on a pool thread.
        /// </summary>
        public bool AsyncEvents { get; set; }

        public event SetVoid Tick;

        public NTimer()
        {
        }

        /// <summary>
        /// Starts counting the interval again from zero.
        /// </summary>
        public void Reset()
        {
            elapsed = 0;
        }

        public override void Update()
        {
            elapsed += (float)Core.Instance.GameTime.ElapsedGameTime.TotalMilliseconds;

            if (elapsed >= Interval)
            {
                elapsed = 0;
                var tick = Tick;
                if (tick != null)
                {
                    if (AsyncEvents)
                    {
                        ThreadPool.QueueUserWorkItem(o => tick());
                    }
                    else
                    {
                        tick();
                    }
                }
            }

            base.Update();
        }
    }
}
