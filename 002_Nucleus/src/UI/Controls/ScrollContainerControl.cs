/*
 * Scrolls a child container inside a masked control by shifting the container's Top and Left
 * offsets when the control is dragged, and keeps thumb and track bars in step with those offsets.
 * Items are appended with AddNewItem, which lays them out in a grid driven by MaxRows or MaxCols
 * and the Rows and Cols counters. ContainerHeight and ContainerWidth estimate the content size
 * from the child sizes; the drag handler, the thumb sizing and the bar visibility all depend on
 * them. LoadContent has to run before dragging works, since it subscribes the drag handler and
 * sizes the bars. Update repositions the bars each frame, CustomDraw decides whether they show,
 * and Clear resets content, counters and offsets together.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Nucleus.Rendering;

namespace Nucleus.UI.Controls
{
    public class ScrollContainerControl : UIControl
    {
        #region Fields

        protected BackgroundControl horizontalScroll;
        protected BackgroundControl horizontalScrollBack;
        protected BackgroundControl verticalScroll;
        protected float minVerticalScrollHeight;
        protected BackgroundControl verticalScrollBack;
        private BackgroundControl container;
        private ScrollTypeEnum scrollType;

        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes the container's Left directly; a value set here skips the drag range
        /// check and leaves the thumb where it is.
        /// </summary>
        public float HorizontalScroll
        {
            get { return container.Left; }
            set
            {
                container.Left = value;
            }
        }

        public float VerticalScroll
        {
            get { return container.Top; }
            set
            {

                container.Top = value;
            }
        }

        public BackgroundControl Container
        {
            get { return container; }
        }

        #endregion

        #region Constructor

        public ScrollContainerControl()
        {
            verticalScrollBack = AddControl("VerticalScrollBarBackground", new BackgroundControl());
            verticalScrollBack.TextureName = "textures\\ui\\scrollbar";
            verticalScroll = AddControl("VerticalScrollBar", new BackgroundControl());
            verticalScroll.TextureName = "textures\\ui\\scroll";

            horizontalScrollBack = AddControl("HorizontalScrollBarBackground", new BackgroundControl());
            horizontalScrollBack.TextureName = "textures\\ui\\scrollbar";
            horizontalScroll = AddControl("HorizontalScrollBar", new BackgroundControl());
            horizontalScroll.TextureName = "textures\\ui\\scroll";

            // Set before the container exists, which works because the setter only touches the
            // four bar controls.
            ScrollType = ScrollTypeEnum.Vertical;
            container = AddControl("ContainerControl", new BackgroundControl());
            // Bounds at construction time; Update refreshes Mask every frame so the clipping
            // follows later size changes.
            Mask = Bounds;
        }

        #endregion

        #region Public and Protected Methods and Operators

        public bool HorizontalScrollVisible
        {
            get { return horizontalScroll.Visible; }
            set
            {
                horizontalScroll.Visible = value;
                horizontalScrollBack.Visible = value;
            }
        }

        public bool VerticalScrollVisible
        {
            get { return verticalScroll.Visible; }
            set
            {
                verticalScroll.Visible = value;
                verticalScrollBack.Visible = value;
            }
        }

        public ScrollTypeEnum ScrollType
        {
            get { return scrollType; }
            set
            {
                scrollType = value;
                // Only the three listed values change visibility; any other value is stored but
                // leaves both bars as they were.
                switch (value)
                {
                    case ScrollTypeEnum.Vertical:
                        VerticalScrollVisible = true;
                        HorizontalScrollVisible = false;
                        break;
                    case ScrollTypeEnum.Horizontal:
                        VerticalScrollVisible = false;
                        HorizontalScrollVisible = true;
                        break;
                    case ScrollTypeEnum.All:
                        VerticalScrollVisible = true;
                        HorizontalScrollVisible = true;
                        break;
                }
            }
        }

        public int BorderWidth { get; set; }
        public int BorderHeight { get; set; }

        public override void LoadContent()
        {
            base.LoadContent();
            // Dragging anywhere on this control's collision area scrolls the content.
            Collision.OnDragDelta += ScrollContainerControl_DragDelta;

            verticalScroll.RealSize = new Vector2(37, 115);
            verticalScroll.CurrentSize = new Vector2(10, 28);
            // The thumb's height right after sizing becomes the floor that AddNewItem never
            // shrinks it below.
            minVerticalScrollHeight = verticalScroll.Height;
            // The track is a quarter of the thumb's width, e.g. 10 / 4 = 2.5, as tall as the
            // control at load time, and its Right is 2.5 + 10 = 12.5.
            verticalScrollBack.RealSize = new Vector2((verticalScroll.CurrentSize.X / 4), CurrentSize.Y);
            verticalScrollBack.CurrentSize = verticalScrollBack.RealSize;
            verticalScrollBack.Right = verticalScrollBack.CurrentSize.X + verticalScroll.CurrentSize.X;

            horizontalScroll.RealSize = new Vector2(115, 37);
            horizontalScroll.CurrentSize = new Vector2(28, 10);
            horizontalScrollBack.RealSize = new Vector2(CurrentSize.X, (horizontalScroll.CurrentSize.Y / 4));
            horizontalScrollBack.CurrentSize = horizontalScrollBack.RealSize;
            horizontalScrollBack.Bottom = horizontalScrollBack.CurrentSize.Y + horizontalScroll.CurrentSize.Y;
        }

        public void Clear()
        {
            // Resetting the grid counters makes the next AddNewItem start a fresh first column or
            // row at the top left.
            Rows = 0;
            Cols = 0;
            container.Controls.Clear();
            container.Top = 0;
            container.Left = 0;
            verticalScroll.Top = 0;
            horizontalScroll.Left = 0;
        }

        /// <summary>
        /// A drag step is applied whole or not at all: if the new offset would leave the range
        /// (-ContainerHeight, 0] it is dropped rather than clamped. With an empty container the
        /// range is empty, so nothing scrolls and the division by ContainerHeight is never reached.
        /// Example: ContainerHeight 400, Height 200, thumb height 40, top -100 gives percent -25
        /// and thumb Top = -((200 - 40) / 100 * -25) = 40.
        /// </summary>
        private void ScrollContainerControl_DragDelta(object sender, DragEventArgs e)
        {
            if(ScrollType == ScrollTypeEnum.Vertical || ScrollType == ScrollTypeEnum.All)
            {
                var top = container.Top + e.VerticalChange;
                if (top > -ContainerHeight && top <= 0)
                {
                    container.Top = top;
                    var percent = container.Top / ContainerHeight * 100f;
                    verticalScroll.Top = -((Height - verticalScroll.Height) / 100f * percent);
                }
            }
            if(ScrollType == ScrollTypeEnum.Horizontal || ScrollType == ScrollTypeEnum.All)
            {
                var left = container.Left + e.HorizontalChange;
                if (left > -ContainerWidth && left <= 0)
                {
                    container.Left = left;
                    var percent = container.Left / ContainerWidth * 100f;
                    horizontalScroll.Left = -((Width - horizontalScroll.Width) / 100f * percent);
                }
            }
        }

        public override void Update()
        {
            base.Update();
            if (ScrollType == ScrollTypeEnum.Vertical || ScrollType == ScrollTypeEnum.All)
            {
                // The vertical track is stretched to the content height, not the control height,
                // and placed just right of the thumb.
                verticalScroll.Right = verticalScrollBack.CurrentSize.X;
                verticalScrollBack.Height = ContainerHeight;
                verticalScrollBack.Right = verticalScroll.Right + verticalScrollBack.CurrentSize.X;
            }
            if(ScrollType == ScrollTypeEnum.Horizontal || ScrollType == ScrollTypeEnum.All)
            {
                horizontalScroll.Bottom = horizontalScrollBack.Height;
                horizontalScrollBack.Width = ContainerWidth;
                horizontalScrollBack.Bottom = horizontalScroll.Bottom + horizontalScrollBack.Height;
            }
            // Keeps the clipping rectangle matched to the control's current bounds.
            Mask = Bounds;

            // While this control is pressed, each child button's Selected follows its own IsPress,
            // so only the button under the press stays selected; when not pressed, Selected is
            // left unchanged.
            if(IsPress)
            {
                foreach (var control in container.Controls.Values)
                {
                    if(control is ButtonControl)
                    {
                        var button = (ButtonControl)control;
                        if(button.IsPress)
                        {
                            button.Selected = true;
                        }
                        else
                        {
                            button.Selected = false;
                        }
                    }
                }

            }
        }

        public float ContainerHeight
        {
            // Every child is cast to UIControl, so a child of any other type throws here.
            get
            {
                if (container.Controls.Count > 0)
                {
                    if (MaxCols > 0)
                    {
                        if ((Cols % 2) == 0)
                        {
                            // With a column limit the summed heights, each plus BorderHeight, are
                            // divided by MaxCols. When Cols is odd the first child's height is
                            // taken off and one BorderHeight added back before dividing. Example:
                            // three children 50 high, BorderHeight 10, MaxCols 2, Cols 1 gives
                            // (180 - 50 + 10) / 2 = 70; with Cols 0 it gives 180 / 2 = 90.
                            return container.Controls.Sum(c => ((UIControl)c.Value).Height + BorderHeight) / MaxCols;
                        }
                        else
                        {
                            return (container.Controls.Sum(c=> ((UIControl)c.Value).Height + BorderHeight) - ((UIControl)container.Controls.First().Value).Height + BorderHeight)/ MaxCols;
                        }
                    }
                    else
                    {
                        // Without a column limit, children are treated as one stack: heights plus
                        // one BorderHeight each.
                        return container.Controls.Sum(c=> ((UIControl)c.Value).Height + BorderHeight);
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        public float ContainerWidth
        {
            get
            {
                // Mirrors ContainerHeight on the other axis, using widths, BorderWidth, MaxRows
                // and Rows.
                if (container.Controls.Count > 0)
                {
                    if (MaxRows > 0)
                    {
                        if ((Rows % 2) == 0)
                        {
                            return container.Controls.Sum(c => ((UIControl)c.Value).Width + BorderWidth) / MaxRows;
                        }
                        else
                        {
                            return (container.Controls.Sum(c=> ((UIControl)c.Value).Width + BorderWidth) - ((UIControl)container.Controls.First().Value).Width + BorderWidth)/ MaxRows;
                        }
                    }
                    else
                    {
                        return container.Controls.Sum(c=> ((UIControl)c.Value).Width + BorderWidth);
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 0 means no limit on that axis; when both are set, AddNewItem uses MaxRows and ignores
        /// MaxCols.
        /// </summary>
        public int MaxCols { get; set; }
        public int MaxRows { get; set; }

        /// <summary>
        /// AddNewItem's position in the current column or row; Clear sets them back to 0.
        /// </summary>
        public int Rows { get; set; }
        public int Cols { get; set; }

        /// <summary>
        /// Positions the control before adding it, so Controls.Count and the Container sizes still
        /// exclude the new item. With MaxRows set, items fill downward: the first column stacks at
        /// ContainerHeight, and Rows wraps to 0 and bumps Cols after MaxRows items. Later items
        /// copy the Top of the matching row in the first column and the Left of the current
        /// column's first item. Example: MaxRows 3 with 4 items, Rows 1, Cols 1 gives ElementAt(4 -
        /// 1), which is item 3, the head of the second column.
        /// </summary>
        public T AddNewItem<T>(T control) where T : UIControl
        {
            if (MaxRows > 0)
            {
                if (Cols > 0)
                {
                    var uiControl = ((UIControl)container.Controls.Values.ElementAt(Rows % MaxRows));
                    control.Top = uiControl.Top + BorderHeight;
                    // A new column starts past the current content width plus a border.
                    control.Left = Rows > 0 ? ((UIControl)container.Controls.Values.ElementAt(container.Controls.Count - Rows)).Left : ContainerWidth + BorderWidth;
                }
                else
                {
                    control.Top = ContainerHeight;
                }
                Rows++;
                if(Rows >= MaxRows)
                {
                    Rows = 0;
                    Cols++;
                }
            }
            else if(MaxCols > 0)
            {
                // Same layout as the MaxRows branch with the axes swapped: items fill across a row
                // and wrap to the next row after MaxCols items.
                if (Rows > 0)
                {
                    var uiControl = ((UIControl)container.Controls.Values.ElementAt(Cols % MaxCols));
                    control.Top = Cols > 0 ? ((UIControl)container.Controls.Values.ElementAt(container.Controls.Count - Cols)).Top : ContainerHeight + BorderHeight;
                    control.Left = uiControl.Left + BorderWidth;
                }
                else
                {
                    control.Left = ContainerWidth + BorderWidth;
                }
                Cols++;
                if(Cols >= MaxCols)
                {
                    Cols = 0;
                    Rows++;
                }
            }
            else
            {
                control.Top = ContainerHeight;
            }
            // With no grid limits, this replaces the Top set above, so each item sits one border
            // below the rest. Example: items 30 high, BorderHeight 5 gives Tops 5, 40, 75.
            if(MaxRows == 0 && MaxCols == 0)
            {
                control.Top = ContainerHeight + BorderHeight;
            }

            // The thumb shrinks by a tenth of the scaled content height but never below
            // minVerticalScrollHeight. Example: Height 300, ContainerHeight 1000 and scale 1 give
            // 300 - 100 = 200.
            var scrollHeight = Height - (ContainerHeight * ((float)0.1 * UIControl.GlobalScale.Y));
            verticalScroll.Height = scrollHeight > minVerticalScrollHeight ? scrollHeight : minVerticalScrollHeight;

            // Keys run Item0, Item1 and so on from the current count, restarting at Item0 after
            // Clear empties the container.
            container.AddControl("Item" + container.Controls.Count, control);

            return control;
        }

        public override void CustomDraw(IDrawer2D drawer)
        {
            switch (ScrollType)
            {
                // In vertical mode the thumb is enabled only when the content is taller than the
                // control, and the track copies the thumb's visibility.
                case ScrollTypeEnum.Vertical:
                    if (VerticalScrollVisible)
                    {
                        verticalScroll.Enabled = ContainerHeight > CurrentSize.Y;
                        verticalScrollBack.Visible = verticalScroll.Visible;
                    }
                    break;
                case ScrollTypeEnum.Horizontal:
                    if (HorizontalScrollVisible)
                    {
                        horizontalScroll.Visible = ContainerWidth > CurrentSize.X;
                        horizontalScrollBack.Visible = horizontalScroll.Visible;
                    }
                    break;
                // In combined mode both bars are recomputed only while both are visible; each
                // shows only when its content exceeds the control on that axis.
                case ScrollTypeEnum.All:
                    if (VerticalScrollVisible && HorizontalScrollVisible)
                    {
                        verticalScroll.Visible = ContainerHeight > CurrentSize.Y;
                        verticalScrollBack.Visible = verticalScroll.Visible;
                        horizontalScroll.Visible = ContainerWidth > CurrentSize.X;
                        horizontalScrollBack.Visible = horizontalScroll.Visible;
                    }
                    break;
            }
            base.CustomDraw(drawer);
        }

        #endregion
    }
}
