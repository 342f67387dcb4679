/*
 * Lets the user drag the anchor and control handles of a 2D Bezier curve with the left mouse
 * button. Draw does both the input handling and the drawing each frame. While a drag is under way
 * the held handle follows the mouse, and releasing the button ends the drag.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public class BezierCurveEditor2D : BaseControl
    {
        public BezierCurve2D EdittingCurve { get; set; }

        public BezierCurveEditor2D()
        {
        }

        /// <summary>
        /// Drag state kept between frames: whether a drag is under way, whether it moves the
        /// control handle rather than the anchor, and which curve point is held.
        /// </summary>
        private bool manipulating;
        private bool control;
        private BezierPoint2D maniPoint;

        public override void Draw()
        {
            base.Draw();

            if (EdittingCurve == null) { return; }

            var mousePos = Core.Instance.InputManager.MousePosition;
            var mouseRect = new Rectangle((int)mousePos.X, (int)mousePos.Y, 1, 1);

            var drawer = Core.Instance.RenderManager2D.Drawer;

            if (manipulating)
            {
                // Releasing the button ends the drag, but the held handle still follows the mouse
                // for this one frame.
                if (Core.Instance.InputManager.IsMouseButtonUp(MouseHandlerButton.LeftButton))
                {
                    manipulating = false;
                }

                if (control)
                {
                    maniPoint.Control = mousePos;
                }
                else
                {
                    maniPoint.Point = mousePos;
                }
            }

            int size = 16;
            int halfsize = size / 2;
            for (int i = 0; i < EdittingCurve.Points.Count; i++)
            {
                var point = EdittingCurve.Points[i];
                // Each handle is a 16-pixel square centred on its position, so a point at
                // (100,100) gets a rectangle from (92,92) to (108,108).
                Rectangle pointRect = RectangleUtil.FromVector2(point.Point - new Vector2(halfsize, halfsize), size, size);
                Rectangle controlRect = RectangleUtil.FromVector2(point.Control - new Vector2(halfsize, halfsize), size, size);

                // Once a hit sets manipulating, later points are not hit-tested this frame, so the
                // earliest point in the list wins. A point's anchor is tested before its control.
                if (!manipulating && Core.Instance.InputManager.IsMouseButtonDown(MouseHandlerButton.LeftButton))
                {
                    if (pointRect.Contains(mouseRect))
                    {
                        manipulating = true;
                        control = false;
                        maniPoint = point;
                    }
                    else if (controlRect.Contains(mouseRect))
                    {
                        manipulating = true;
                        control = true;
                        maniPoint = point;
                    }
                }

                // Anchors are drawn red and controls magenta, with a white line joining each pair.
                drawer.DrawRectangle(pointRect, new Color(1f, 0f, 0f));
                drawer.DrawRectangle(controlRect, new Color(1f, 0f, 1f));

                drawer.DrawLine(point.Control, point.Point, Color.White, 2);
            }
        }
    }
}
