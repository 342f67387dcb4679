namespace Nucleus
{
    using System.Collections.Generic;

    /// <summary>
    /// A visual script is essentially a modifier that does tasks in response to conditions.
    /// </summary>
    /// <remarks>
    /// Visual scripts are structured using nodes.
    /// </remarks>
    public class VisualScript : BaseControl
    {
        /// <summary>
        /// Gets a list of script nodes that run tasks.
        /// </summary>
        public List<VisualScriptNode_Actor> Actors;

        /// <summary>
        /// Gets a list of nodes that conditions.
        /// </summary>
        public List<VisualScriptNode_Condition> Conditions;

        /// <summary>
        /// Holds every added node, including nodes that are neither conditions nor actors; Update
        /// never walks this list.
        /// </summary>
        public List<VisualScriptNode> AllNodes;

        public VisualScript()
        {
            Conditions = new List<VisualScriptNode_Condition>();
            Actors = new List<VisualScriptNode_Actor>();
            AllNodes = new List<VisualScriptNode>();
        }

        public void AddNode(VisualScriptNode node)
        {
            AllNodes.Add(node);
            // A node matching both types goes into both lists and is updated twice per frame.
            if (node is VisualScriptNode_Condition)
            {
                Conditions.Add((VisualScriptNode_Condition)node);
            }

            if (node is VisualScriptNode_Actor)
            {
                Actors.Add((VisualScriptNode_Actor)node);
            }
        }
        public override void Update()
        {
            base.Update();

            // All conditions update before any actor node, so actor nodes see this frame's
            // condition results.
            for (int i = 0; i < Conditions.Count; i++)
            {
                VisualScriptNode_Condition c = Conditions[i];
                c.Update();
            }

            for (int i = 0; i < Actors.Count; i++)
            {
                VisualScriptNode_Actor node = Actors[i];
                node.Update();
            }
        }
    }
}
