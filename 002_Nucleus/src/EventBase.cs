/*
 * Base event whose Update does nothing and whose ID is a new GUID string.
 */
using System;

namespace Nucleus
{
	public class EventBase : IEvent
	{
		public virtual void Update()
		{
		}

		public string ID
		{
			get;
			set;
		}

		public EventBase()
		{
			this.ID = Guid.NewGuid().ToString();
		}
	}
}
