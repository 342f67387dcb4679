/*
 * Draws a horizontal progress bar: the full Bounds in BackColor, then a fill in ShineColor that
 * grows from the left edge.
 */
using Microsoft.Xna.Framework;
using Nucleus.Rendering;

namespace Nucleus.UI.Controls
{
    public class ProgressBarControl : UIControl
    {
        public float Value { get; set; }
        public Color BackColor { get; set; }
        public Color ShineColor { get; set; }

        public ProgressBarControl()
        {
            BackColor = Color.Gray;
            ShineColor = Color.Green;
            Bounds = new Rectangle(0, 0, 10, 10);
        }
        public override void CustomDraw(IDrawer2D drawer)
        {
            base.CustomDraw(drawer);
            drawer.DrawRectangle(Bounds, BackColor);
            // Value is read as a percentage. The fill lerps from a zero-width rectangle at the
            // left edge to the full Bounds by Value/100, e.g. Value 25 on a bar 200 wide gives a
            // fill 50 wide.
            drawer.DrawRectangle(RectangleUtil.Lerp(new Rectangle(Bounds.X,Bounds.Y,0,Bounds.Height),Bounds,Value/100f), ShineColor);
        }
    }
}
