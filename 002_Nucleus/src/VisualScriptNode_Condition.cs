namespace Nucleus
{
    /// <summary>
    /// Node whose Condition feeds actor nodes; the visual script updates every condition before
    /// any actor. Derived nodes set Condition in Update.
    /// </summary>
    public class VisualScriptNode_Condition : VisualScriptNode, IVisualScriptCondition
    {
        /// <summary>
        /// The state actor nodes read; false until a derived node sets it.
        /// </summary>
        public bool Condition { get; protected set; }

        public VisualScriptNode_Condition(VisualScript script)
            : base(script)
        {
        }

        /// <summary>
        /// Works out Condition for this frame; the base node leaves it as it is.
        /// </summary>
        public virtual void Update()
        {
        }
    }
}
