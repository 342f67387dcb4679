/*
 * List of actions whose AddAction skips duplicates and returns true when the action was already
 * present.
 */
using System.Collections.Generic;

namespace Futuron
{
	public class ActionControlCollection : List<ActionControlEnum>
	{
		public bool AddAction(ActionControlEnum action)
		{
			var has = this.Contains(action);

			if (!has)
			{
				this.Add(action);
			}

			return has;
		}
		
		public ActionControlCollection()
		{
		}
	}
}
