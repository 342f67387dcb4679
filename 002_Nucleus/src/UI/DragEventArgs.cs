using System;
using Microsoft.Xna.Framework;

namespace Nucleus.UI
{
    /// <summary>
    /// Carries how far a touch drag moved, horizontally and vertically.
    /// </summary>
    public class DragEventArgs : EventArgs
    {
        public float HorizontalChange { get; protected set; }
        public float VerticalChange { get; protected set; }

        public DragEventArgs(float horizontalChange, float verticalChange)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
        }

        public DragEventArgs(Vector2 change)
            : this(change.X, change.Y)
        {
        }
    }
}
