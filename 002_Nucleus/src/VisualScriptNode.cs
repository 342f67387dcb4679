/*
 * Base node of a visual script holding its parent, position, two tag objects and two sizing
 * numbers; the constructor adds the node to the parent, so the parent must not be null.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public class VisualScriptNode
    {        
        public int NeededObjectSlots = 0;
        public int NeededSize = 50;

        public virtual string Name { get; protected set; }

        public VisualScript Parent;

        public Vector2 Position;

        public object Tag;
        public object Tag1;

        public VisualScriptNode(VisualScript parent)
        {
            Parent = parent;
            parent.AddNode(this);
        }
    }
}
