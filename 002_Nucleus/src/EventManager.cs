using System.Collections.Generic;

namespace Nucleus
{
    /// <summary>
    /// Holds the running events and updates each of them once per engine update. Core adds it to
    /// the control manager. An event may remove itself, or add others, while it is updated.
    /// </summary>
    public class EventManager : BaseControl
    {
        protected List<IEvent> events = new List<IEvent>();

        /// <summary>
        /// Adds the event and returns it.
        /// </summary>
        public T Add<T>(T ev) where T : IEvent
        {
            events.Add(ev);
            return ev;
        }

        public void Remove<T>(T ev) where T : IEvent
        {
            events.Remove(ev);
        }

        /// <summary>
        /// Drops every event.
        /// </summary>
        public void Clear()
        {
            events.Clear();
        }

        public override void Update()
        {
            // A copy, so events that remove themselves or add others do not disturb the pass.
            var current = events.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                current[i].Update();
            }

            base.Update();
        }
    }
}
