/*
 * Visual script actor that counts how many times it has acted and publishes that count as its
 * Value. Its own conditions drive Act through the base Update, and a Restart group of extra
 * conditions sets the count back to zero.
 */
using System.Collections.Generic;
using System.Linq;

namespace Nucleus
{
    public class VisualScriptActor_Counter : VisualScriptNode_Actor, IVisualScriptNodeMultipleConditions, IVisualScriptValue
    {
        public Dictionary<string, List<VisualScriptNode_Condition>> AdditionalConditions { get; set; }
        public int Count { get; protected set; }

        public object Value { get; set; }
      
        public VisualScriptActor_Counter(VisualScript script)
            : base(script)
        {
            Name = "Counter";
            AdditionalConditions = new Dictionary<string, List<VisualScriptNode_Condition>>();
            AdditionalConditions.Add("Restart", new List<VisualScriptNode_Condition>());
            NeededSize = 100;
        }

        public override void Update()
        {
            // base.Update runs first and may call Act, so when both pass in one update the count
            // is incremented and then restarted to 0.
            base.Update();

            bool process = false;

            // A group restarts only when it is non-empty and all its conditions hold, so an empty
            // Restart group never restarts; with several groups, the last non-empty one decides.
            for (int i = 0; i < AdditionalConditions.Count; i++)
            {
                List<VisualScriptNode_Condition> listCond = AdditionalConditions.Values.ElementAt(i);
                for (int j = 0; j < listCond.Count; j++)
                {
                    VisualScriptNode_Condition condition = listCond[j];
                    if (condition.Condition)
                    {
                        process = true;
                    }
                    else
                    {
                        process = false;
                        break;
                    }
                }
            }

            if (process)
            {
                Restart();
            }
        }

        public void Restart()
        {
            // Value is not touched here, so it keeps the last count until the next Act.
            Count = 0;
        }

        public override void Act()
        {
            base.Act();
            Count++;
            Value = Count;
        }
    }
}
