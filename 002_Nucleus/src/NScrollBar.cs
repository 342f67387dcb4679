/*
 * Builds a vertical scroll bar from four sprite children: a background track, a draggable bar, and
 * top and bottom arrows. UpdateMaxSize lays them out against the parent's bounds, or the viewport
 * when there is no parent, and sets the MinBar..MaxBar range the bar's top edge may occupy; the
 * layout switch handles only the Right position. Each Update either moves the bar with the scroll
 * wheel or, once the left button goes down on the bar, makes it follow the mouse until the button
 * is released. LerpFactor stores the bar's place in that range, so a later relayout can put it
 * back.
 */
namespace Nucleus
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Nucleus.Rendering;

    using System;
    using System.Linq;

    public class NScrollBar : BaseControl
    {
        #region Members
        protected CenterPosition pos;

        public SpriteControl Background { get; set; }
        public SpriteControl Bar { get; set; }
        public SpriteControl TopArrow { get; set; }
        public SpriteControl BottomArrow { get; set; }

        /// <summary>
        /// Pixels between the bar's top edge and the lowest Y it may take, so this is 0 when the
        /// bar rests at the top.
        /// </summary>
        public int Distance { get { return Bar.Bounds.Y - MinBar; } }

        /// <summary>
        /// Fraction of the travel range, 0 at MinBar and 1 at MaxBar; CalculateLerp writes it and
        /// UpdateMaxSize reads it back after a relayout.
        /// </summary>
        protected float lerpFactor;
        public float LerpFactor
        {
            get { return lerpFactor; }
            set { lerpFactor = value; }
        }

        protected I2D Parent;

        #endregion

        #region Functionality
        /// <summary>
        /// Travel range of the bar's top edge, set by UpdateMaxSize; MaxBar already has the bar's
        /// own height and padding subtracted, so the whole bar stays above the bottom arrow.
        /// </summary>
        protected int MinBar;
        protected int MaxBar;
        public void UpdateMaxSize(int size)
        {
            const int padding = 16;

            Rectangle viewRectangle;
            var viewport = Core.Instance.GraphicsDevice.Viewport;
            if (Parent == null)
            {
                viewRectangle = viewport.Bounds;
            }
            else
            {
                viewRectangle = Parent.Bounds;
            }

            switch (pos)
            {
                case CenterPosition.Right:
                    // Ratio of visible height to content size, which sets the bar's share of the
                    // track: with a view 400 high and size 800, the bar gets half the track
                    // length.
                    float factor = (float)viewRectangle.Height / (float)size;
                    // A strip 16 pixels wide along the right edge of the view, running its full
                    // height.
                    Background.Bounds = new Rectangle(viewRectangle.Width - padding + viewRectangle.X, viewRectangle.Y, padding, viewRectangle.Height);

                    // Position + 6 cause the top arrow has 6 pixel empty space on Y => The position = the real top of the image
                    // +6 offset the arrow with 6 pixels so we don't have to change the model
                    TopArrow.Position = new Vector2(viewRectangle.Width - TopArrow.Bounds.Height * 2 + viewRectangle.X, 6 + viewRectangle.Y);

                    // Example: with the view at Y 0 and height 400 and the arrow's bounds ending
                    // at Y 20, MinBar is 25, MaxBar starts at 389, the track is 364 and, at factor
                    // 0.5, the bar is 182 tall.
                    MinBar = TopArrow.Bounds.Height + TopArrow.Bounds.Y + 5; // 5 pixel "padding"
                    MaxBar = viewRectangle.Height + viewRectangle.Y - 11;

                    int maxDistance = MaxBar - MinBar;

                    // The bar is first placed at the top of its range, the same Y as MinBar.
                    Bar.Bounds = new Rectangle(viewRectangle.Width - padding + viewRectangle.X, TopArrow.Bounds.Height + TopArrow.Bounds.Y + 5, padding, (int)(maxDistance * factor));

                    // Recalculate MaxBar with the bound
                    MaxBar -= Bar.Bounds.Height + 5; // 5 pixel "padding"

                    // A zero factor leaves the bar at MinBar; any other value puts the bar back at
                    // the same fraction of the new range, so resizing keeps the scroll position.
                    // Continuing the example, MaxBar becomes 389 - 187 = 202, and a factor of 0.5
                    // puts the top at about 113.
                    if (LerpFactor != 0)
                    {
                        Bar.Bounds = new Rectangle(Bar.Bounds.X, (int)FloatUtil.Lerp(MinBar, MaxBar, LerpFactor), Bar.Bounds.Width, Bar.Bounds.Height);
                    }

                    // Position + 11 cause the bottom arrow has 11 pixel empty space on Y => The position = the real bottom of the image
                    BottomArrow.Position = new Vector2(viewRectangle.Width - 12 + viewRectangle.X, viewRectangle.Height - 11 + viewRectangle.Y);

                    break;
            }
        }

        /// <summary>
        /// UpdateMaxSize runs last because it reads the top arrow's bounds and writes the bounds or
        /// position of all four children created here.
        /// </summary>
        public NScrollBar(CenterPosition position, I2D parent, int size)
        {
            Parent = parent;
            pos = position;

            Background = new SpriteControl();
            Background.UseCamera = false;
            Background.BoundsRectangleColor = new Color(240, 240, 240);
            this.AddControl(Background);

            Bar = new SpriteControl();
            Bar.UseCamera = false;
            Bar.BoundsRectangleColor = new Color(205, 205, 205);
            this.AddControl(Bar);

            TopArrow = new SpriteControl();
            TopArrow.UseCamera = false;
            TopArrow.TexturePlace = "Textures\\arrow";
            this.AddControl(TopArrow);

            BottomArrow = new SpriteControl();
            BottomArrow.UseCamera = false;
            BottomArrow.TexturePlace = "Textures\\barrow";
            this.AddControl(BottomArrow);

            UpdateMaxSize(size);
        }
        #endregion

        #region Updates
        /// <summary>
        /// Offset from the mouse to the bar's position, captured when a drag starts; null means no
        /// drag is in progress.
        /// </summary>
        private Vector2? delta = null;
        public override void Update()
        {
            base.Update();

            if (delta == null)
            {
                var input = Core.Instance.InputManager;

                // The wheel delta is divided by 10 and scaled by the travel range, then
                // subtracted, so a positive delta moves the bar up. For example, a delta of 1 over
                // a range of 200 moves it 20 pixels. Clamp keeps it between MinBar and MaxBar.
                var scroll = input.ScrollWheelDelta / 10.0f;
                var distance = (float)(MaxBar - MinBar);
                Bar.Bounds = new Rectangle(Bar.Bounds.X, IntUtil.Clamp(Bar.Bounds.Y - (int)(scroll * distance), MinBar, MaxBar), Bar.Bounds.Width, Bar.Bounds.Height);
                // The idle colour is restored on every frame that has no drag.
                Bar.BoundsRectangleColor = new Color(205, 205, 205);
                CalculateLerp();

                if (input.IsMouseButtonDown(MouseHandlerButton.LeftButton))
                {
                    // A 1 by 1 rectangle at the cursor lets Rectangle.Contains test whether the
                    // press landed on the bar.
                    var mPos = new Rectangle((int)input.MousePosition.X, (int)input.MousePosition.Y, 1, 1);
                    if (Bar.Bounds.Contains(mPos))
                    {
                        // Keeping the grab offset lets the bar move with the cursor without its
                        // top edge jumping to the pointer.
                        delta = Bar.Position - input.MousePosition;
                        UpdateTouch();
                    }
                }
            }
            else
            {
                // While a drag is in progress the scroll wheel is ignored, and only the mouse
                // moves the bar.
                UpdateTouch();

                if (Core.Instance.InputManager.IsMouseButtonUp(MouseHandlerButton.LeftButton))
                {
                    // Releasing the left button ends the drag, so the next frame goes back to
                    // wheel handling.
                    delta = null;
                }
                // A darker fill marks the bar as grabbed.
                Bar.BoundsRectangleColor = new Color(96, 96, 96);
            }
        }

        /// <summary>
        /// Computes (Bar.Y - MinBar) / (MaxBar - MinBar). For example, with MinBar 25, MaxBar 202
        /// and the bar at 114, the result is 89 / 177, about 0.503.
        /// </summary>
        private void CalculateLerp()
        {
            float d = MaxBar - MinBar;
            float d2 = Bar.Bounds.Y - MinBar;
            float lerp = d2 / d;
            LerpFactor = lerp;
        }

        /// <summary>
        /// The bar's top goes to the mouse Y plus the stored offset, clamped to the travel range;
        /// like the layout, this handles only the Right position.
        /// </summary>
        private void UpdateTouch()
        {
            var input = Core.Instance.InputManager;

            switch (pos)
            {
                case CenterPosition.Right:
                    Bar.Bounds = new Rectangle(Bar.Bounds.X, IntUtil.Clamp((int)input.MousePosition.Y + (int)delta.Value.Y, MinBar, MaxBar), Bar.Bounds.Width, Bar.Bounds.Height);
                    CalculateLerp();
                    break;
            }
        }
        #endregion
    }
}
