/*
 * Stores IActions keyed by their ID. ActionsList exposes the values as a list for serialization.
 * Its setter adds each item without clearing the collection first, so a repeated ID throws from
 * Dictionary.Add.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using Nucleus;
namespace Futuron.Quest
{
    [NSerialize]
    public class ActionCollection : Dictionary<string, IAction>
    {
        public IAction Add(IAction action)
        {
            base.Add(action.ID, action);
            return action;
        }
        [NSerialize]
        public List<IAction> ActionsList
        {
            get
            {
                return this.Values.ToList();
            }
            set
            {
                for (int i = 0; i < value.Count; i++)
                {
                    Add(value[i]);
                }
            }
        }
    }
}
