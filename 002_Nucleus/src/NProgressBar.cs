using System;
using Microsoft.Xna.Framework;
using Nucleus.Rendering;

namespace Nucleus
{
    /// <summary>
    /// Draws a filled bar inside Bounds: the full rectangle in BackColor, then a left-anchored
    /// portion in ProgressDoneColor whose width follows Progress.
    /// </summary>
    public class NProgressBar : BaseControl, ICustomDrawingSprite, I2D
    {
        #region Vars
        /// <summary>
        /// The mask.
        /// </summary>
        public Rectangle? Mask { get; set; }
        /// <summary>
        /// The origin.
        /// </summary>
        public Vector2 Origin { get; set; }
        /// <summary>
        /// The bounds.
        /// </summary>
        public Rectangle Bounds { get; set; }
        /// <summary>
        /// Background Color
        /// </summary>
        public Color BackColor { get; set; }
        /// <summary>
        /// Progress Done Color;
        /// </summary>
        public Color ProgressDoneColor { get; set; }
        /// <summary>
        /// The progress
        /// </summary>
        public float Progress { get; set; }

        #endregion
        #region Mtds

        /// <summary>
        /// New instance
        /// </summary>
        /// <param name="bounds"></param>
        public NProgressBar(Rectangle bounds)
        {
            Bounds = bounds;
            BackColor = Color.Gray;
            ProgressDoneColor = Color.Green;
        }
        /// <summary>
        /// updates
        /// </summary>
        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Custom Draw
        /// </summary>
        /// <param name="drawer"></param>
        public void CustomDraw(IDrawer2D drawer)
        {
            drawer.DrawRectangle(Bounds, BackColor);
            // The done part grows from a zero-width rectangle at the left edge toward Bounds. With
            // Progress 0.5 and a width of 200, it is about 100 wide. Progress is not clamped here,
            // so values outside 0..1 go wherever RectangleUtil.Lerp takes them.
            Rectangle tobedrawn = RectangleUtil.Lerp(new Rectangle(Bounds.X, Bounds.Y, 0, Bounds.Height), Bounds, Progress);
            // This is drawn after the background so that it covers it.
            drawer.DrawRectangle(tobedrawn, ProgressDoneColor);
        }
        #endregion
    }
}
