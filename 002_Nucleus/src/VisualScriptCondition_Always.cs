/*
 * A visual-script condition node whose condition is true from construction onward and is set true
 * again on every update, after the base update runs.
 */
namespace Nucleus
{
    public class VisualScriptCondition_Always : VisualScriptNode_Condition
    {
        public VisualScriptCondition_Always(VisualScript script)
            : base(script)
        {
            Name = "Always";

            Condition = true;
        }

        public override void Update()
        {
            base.Update();

            CheckCondition();
        }

        private void CheckCondition()
        {
            Condition = true;
        }
    }
}
