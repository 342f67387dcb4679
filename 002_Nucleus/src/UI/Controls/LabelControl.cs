using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;

namespace Nucleus.UI.Controls
{
    /// <summary>
    /// Draws a text with the control's Font, a SpriteFont or a NucleusFont, at the font's own
    /// pixel size times Scale and the resolution factor. Its size and its offset from the parent
    /// are in those pixels too: unlike other controls, GlobalScale is not applied to them, so
    /// Width and Height are the text's drawn size. The size follows the text: single-line text takes its measured width,
    /// IsFixedWidth keeps the Width set, and IsMultiline wraps the text at words to the Width set
    /// (when there is one). Height is always the measured height. The size is measured again
    /// when Text, Font, Width or either flag changes.
    /// </summary>
    public class LabelControl : UIControl
    {
        private string text = string.Empty;
        /// <summary>
        /// The text as drawn: wrapped when IsMultiline.
        /// </summary>
        private string drawnText = string.Empty;

        private string measuredText;
        private object measuredFont;
        private float measuredWidth;
        private bool measuredMultiline;
        private bool measuredFixedWidth;

        public LabelControl()
        {
            Color = Color.White;
            // Measured at once, so a label still without text already has its line's height.
            Adjust();
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                Adjust();
            }
        }

        public Color Color { get; set; }

        /// <summary>
        /// Keeps the Width set instead of the measured one.
        /// </summary>
        public bool IsFixedWidth { get; set; }

        /// <summary>
        /// Wraps the text at words to Width.
        /// </summary>
        public bool IsMultiline { get; set; }

        public override Rectangle Bounds
        {
            get
            {
                var toReturn = new Rectangle((int)Origin.X, (int)Origin.Y, (int)CurrentSize.X, (int)CurrentSize.Y);
                return RectangleUtil.Multiply(toReturn, Core.Instance.RenderManager2D.CustomResolutionFactor);
            }
            set
            {
                base.Bounds = value;
            }
        }

        /// <summary>
        /// The parent's origin plus this label's own offset, which is in screen pixels like its
        /// size: Left and Top are not scaled by GlobalScale.
        /// </summary>
        public override Vector2 Origin
        {
            get
            {
                Vector2 parent = Vector2.Zero;
                if (ParentControl is I2D)
                {
                    parent = ((I2D)ParentControl).Origin;
                }
                return parent + origin;
            }
            set
            {
                base.Origin = value;
            }
        }

        public override void Update()
        {
            Adjust();
            base.Update();
        }

        public override void CustomDraw(IDrawer2D drawer)
        {
            base.CustomDraw(drawer);
            Adjust();
            if (!Visible || Font == null || string.IsNullOrEmpty(drawnText))
            {
                return;
            }

            var bounds = Bounds;
            var position = new Vector2(bounds.X, bounds.Y);
            var scale = Scale * Core.Instance.RenderManager2D.CustomResolutionFactor;
            if (Font is SpriteFont)
            {
                drawer.DrawString((SpriteFont)Font, drawnText, position, Color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }
            else if (Font is NucleusFont)
            {
                drawer.DrawString((NucleusFont)Font, drawnText, position, Color, 0f, Vector2.Zero, scale);
            }
        }

        /// <summary>
        /// Wraps and measures the text again if anything it depends on changed.
        /// </summary>
        private void Adjust()
        {
            if (measuredText == text && measuredFont == Font && measuredWidth == RealSize.X &&
                measuredMultiline == IsMultiline && measuredFixedWidth == IsFixedWidth)
            {
                return;
            }

            drawnText = text ?? string.Empty;
            bool wrap = IsMultiline && RealSize.X > 0;
            if (wrap && Font != null)
            {
                drawnText = Font is SpriteFont
                    ? StringExtensions.WrapText(drawnText, RealSize.X, (SpriteFont)Font)
                    : StringExtensions.WrapText(drawnText, RealSize.X, (NucleusFont)Font);
            }

            Vector2 size = Vector2.Zero;
            if (Font is SpriteFont)
            {
                size = ((SpriteFont)Font).MeasureString(drawnText);
                // MonoGame measures an empty text 0 high; an empty label keeps one line's height,
                // as with a NucleusFont, so labels laid out below it do not overlap it.
                size.Y = System.Math.Max(size.Y, ((SpriteFont)Font).LineSpacing);
            }
            else if (Font is NucleusFont)
            {
                size = ((NucleusFont)Font).MeasureString(drawnText);
            }

            RealSize = new Vector2((IsFixedWidth || wrap) ? RealSize.X : size.X, size.Y);

            measuredText = text;
            measuredFont = Font;
            measuredWidth = RealSize.X;
            measuredMultiline = IsMultiline;
            measuredFixedWidth = IsFixedWidth;
        }
    }
}
