/*
 * A visual-script node holding an arbitrary value. Its Name shows the value's text, or the stored
 * name, which starts as "Value", while the value is null.
 */
namespace Nucleus
{
    public class VisualScriptNode_Value : VisualScriptNode, IVisualScriptValue
    {
        protected string name;

        public object Value { get; set; }

        #region IWireValueProvider Members

        public override string Name
        {
            get
            {
                if (Value == null) { return name; }
                return Value.ToString();
            }
            protected set
            {
                name = value;
            }
        }

        #endregion

        public VisualScriptNode_Value( VisualScript script)
            : base(script)
        {
            Name = "Value";
        }
    }
}
