/*
 * A clickable rectangle with a centred text label. Each frame Update clears invert, sets it again
 * while the left button is held inside Bounds, and raises OnClick on the press frame inside
 * Bounds. CustomDraw then reads invert to pick the fill colour, recentres the label and draws it
 * through Core.Instance.RenderManager2D.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;

namespace Nucleus
{
    public class NButton : BaseControl, ICustomDrawingSprite
    {
        public Rectangle? Mask { get; set; }
        public Vector2 Origin { get; set; }

        public Rectangle Bounds { get; set; }
        public SpriteFont SpriteFont { get; set; }

        /// <summary>
        /// Label control; the constructor gives it the button's font, and any text in Text.Text is
        /// measured and centred at draw time.
        /// </summary>
        public SpriteControl Text;

        private bool invert;

        public event SetVoid OnClick;

        public NButton(SpriteFont font, Vector2 position, int width, int height)
        {
            this.SpriteFont = font;

            this.Bounds = RectangleUtil.FromVector2(position, width, height);

            this.Text = new SpriteControl();
            this.Text.Font = SpriteFont;
        }

        public override void Update()
        {
            base.Update();

            Text.Update();

            // Cleared every frame, so the pressed shade lasts only while the button is held and
            // the cursor stays inside.
            this.invert = false;

            if (Core.Instance.InputManager.IsMouseButtonDown(MouseHandlerButton.LeftButton))
            {
                // The mouse point becomes a 1x1 rectangle with truncated coordinates, and Contains
                // needs it wholly inside: with Bounds at X 0 and width 100, x 99.9 counts and x
                // 100 does not.
                var rec = new Rectangle((int)Core.Instance.InputManager.MousePosition.X, (int)Core.Instance.InputManager.MousePosition.Y, 1, 1);
                if (this.Bounds.Contains(rec))
                {
                    this.invert = true;
                }
            }

            // Checked separately from the held test, so on the press frame the button both shades
            // and fires.
            if (Core.Instance.InputManager.IsMouseButtonPress(MouseHandlerButton.LeftButton))
            {
                var rec = new Rectangle((int)Core.Instance.InputManager.MousePosition.X, (int)Core.Instance.InputManager.MousePosition.Y, 1, 1);
                if (this.Bounds.Contains(rec))
                {
                    if (OnClick != null)
                    {
                        OnClick();
                    }
                }
            }
        }

        public void CustomDraw(IDrawer2D drawer)
        {
            if (this.invert)
            {
                drawer.DrawRectangle(this.Bounds, new Color(200, 200, 200));
            }
            else
            {
                drawer.DrawRectangle(this.Bounds, Color.White);
            }

            // With an empty label the bounds are left as they were, but the label is still drawn
            // below.
            if (!String.IsNullOrEmpty(Text.Text))
            {
                var textRec = RectangleUtil.GetStringRectangle(Text.Text, this.SpriteFont, new Vector2(this.Bounds.X, this.Bounds.Y));
                textRec = RectangleUtil.CenterRectangle(textRec, this.Bounds);
                this.Text.Bounds = textRec;
            }


           Core.Instance.RenderManager2D.StartDraw(this.Text);
           Text.Draw();
           Core.Instance.RenderManager2D.EndDraw(this.Text);
        }
    }
}
