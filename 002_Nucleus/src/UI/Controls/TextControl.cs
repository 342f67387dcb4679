/*
 * Shows text in a scrollable box by putting a single LabelControl into the inherited scroll
 * container and forwarding text, colour, multiline and fixed-width settings to it. The colour
 * passes through as a hex string, and setting Width also narrows the label to leave room for the
 * vertical scrollbar.
 */
using Nucleus.Rendering;

namespace Nucleus.UI.Controls
{
    public class TextControl : ScrollContainerControl
    {
        #region Fields

        private LabelControl label;

        #endregion

        #region Constructors

        public LabelControl Label
        {
            get { return label; }
            set { label = value; }
        }

        public TextControl()
        {
            // No grid limits are set yet, so the label is placed at ContainerHeight +
            // BorderHeight, which is 0 for the first item.
            label = AddNewItem(new LabelControl());
        }

        #endregion

        #region Public Properties

        public bool IsMultiline
        {
            get { return label.IsMultiline; }
            set { label.IsMultiline = value; }
        }

        public bool IsFixedWidth
        {
            get { return label.IsFixedWidth; }
            set { label.IsFixedWidth = value; }
        }

        public string Text
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public string Color
        {
            get { return label.Color.ToHex(true); }
            set { label.Color = value.ToColor(); }
        }

        /// <summary>
        /// Hides rather than overrides the base Width, so the label is resized only when the width
        /// is set through a TextControl reference.
        /// </summary>
        public new float Width
        {
            get { return base.Width; }
            set
            {
                base.Width = value;
                // The label width is the scaled width minus the scrollbar width and a scaled 10,
                // e.g. 300 at scale 1 with a 10-wide bar gives 280.
                label.Width = base.Width*GlobalScale.X - (verticalScroll.Width + (10*GlobalScale.X));
            }
        }

        #endregion
    }
}
