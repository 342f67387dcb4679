/*
 * Holds one Bezier anchor point together with its control handle as two 2D vectors.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public class BezierPoint2D
    {
        public Vector2 Control;
        public Vector2 Point;

        public BezierPoint2D() { }
        public BezierPoint2D(Vector2 control, Vector2 point)
        {
            Control = control;
            Point = point;
        }
    }
}
