/*
 * Visual script node that checks its conditions on each Update and calls Act when all of them
 * hold; subclasses override Act to do the work.
 */
using System.Collections.Generic;

namespace Nucleus
{
    public class VisualScriptNode_Actor : VisualScriptNode, INUpdateable
    {        
        public List<VisualScriptNode_Condition> Conditions;

        public VisualScriptNode_Actor(VisualScript script)
            : base(script)
        { 
            Conditions = new List<VisualScriptNode_Condition>();
            ShouldUpdate = true;
        }


        public bool ShouldUpdate { get; set; }
        public virtual void Update()
        {
            ///Check if all the conditions pass
            bool process = true;
            // process starts true, so with no conditions Act runs on every Update; the first false
            // condition ends the check.
            for (int i = 0; i < Conditions.Count; i++)
            {
                VisualScriptNode_Condition condition = Conditions[i];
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
            ///If pass, Process
            if (process)
            {
                Act();                
            }
        }

        public virtual void Act()
        { }
    }
}
