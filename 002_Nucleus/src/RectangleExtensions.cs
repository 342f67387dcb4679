/*
 * Point containment for a Vector2, casting coordinates to int first, so (2.9, 0.5) tests (2, 0).
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public static class RectangleExtensions
    {
        public static bool Contains(this Rectangle rect, Vector2 point)
        {
            return rect.Contains((int)point.X, (int)point.Y);
        }
    }
}
