/*
 * Draws a chain of curve segments as short straight lines through an IDrawer2D. Each stored point
 * holds an anchor and a control vector, and each pair of neighbouring points is sampled with
 * Vector2Util.BezierPoint at Tesselation evenly spaced times, joining each sample to the one
 * before it.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Nucleus.Rendering;

namespace Nucleus
{
    public class BezierCurve2D : BaseControl, ICustomDrawingSprite, I2D
    {
        public List<BezierPoint2D> Points;
        public Color Color;
        public System.Nullable<Rectangle> Mask { get; set; }

        /// <summary>
        /// Number of straight pieces per segment; with 0 the sampling loops never run, so nothing
        /// is drawn and the division by Tesselation is never reached.
        /// </summary>
        public int Tesselation = 36;
        public int Thickness = 5;

        public Vector2 Origin { get; set; }

        public BezierCurve2D()
        {
            Color = Color.Red;
            Points = new List<BezierPoint2D>();
        }

        public void AddPoint(Vector2 point, Vector2 control)
        {
            // BezierPoint2D takes the control before the anchor, the reverse of this method's
            // parameter order.
            Points.Add(new BezierPoint2D(control, point));
        }

        public void CustomDraw(IDrawer2D drawer)
        {
            // A single point has no neighbour, so no segment exists.
            if (Points.Count < 2) return;

            var current = Points[0];
            var prevBezier = Points[1];
            // Sample at time 0 gives the start of the first line.
            var prevPoint = Vector2Util.BezierPoint(0f, current.Point, current.Control, prevBezier.Control, prevBezier.Point);

            // Time runs from 1/Tesselation up to 1, so the last line reaches the segment's end.
            for (var i = 1; i <= Tesselation; i++)
            {
                var time = (float)i / (float)Tesselation;
                var point = Vector2Util.BezierPoint(time, current.Point, current.Control, prevBezier.Control, prevBezier.Point);
                drawer.DrawLine(prevPoint, point, Color, Thickness, 2);
                prevPoint = point;
            }

            //Start from the 3rd point
            for (var j = 2; j < Points.Count; j++)
            {
                var bezier = Points[j];
                // Each later segment samples from the new point Points[j] back toward the previous
                // one, so the starting sample is recomputed at time 0 here.
                prevPoint = Vector2Util.BezierPoint(0f, bezier.Point, bezier.Control, prevBezier.Control, prevBezier.Point);
                for(var i = 1; i <= Tesselation; i++)
                {
                    var time = (float)i / (float)Tesselation;
                    var point = Vector2Util.BezierPoint(time, bezier.Point, bezier.Control, prevBezier.Control, prevBezier.Point);
                    drawer.DrawLine(prevPoint, point, Color, Thickness, 2);
                    prevPoint = point;
                }
                // The finished point becomes the end point of the next segment.
                prevBezier = bezier;
            }
        }

        #region I2D implementation

        public Rectangle Bounds { get; set; }

        #endregion
    }
}
