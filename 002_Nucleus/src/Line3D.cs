using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Simple 3D line, contains start, and end, color, and thickness
    /// </summary>
    public struct Line3D
    {
        /// <summary>
        /// The starting point.
        /// </summary>
        public Vector3 Start;

        /// <summary>
        /// The ending point.
        /// </summary>
        public Vector3 End;

        /// <summary>
        /// The color of this line.
        /// </summary>
        public Color Color;

        /// <summary>
        /// Line thickness.
        /// </summary>
        public float Thickness;

        /// <summary>
        /// Constructs a new Line3D object.
        /// </summary>
        /// <param name="start">The starting point.</param>
        /// <param name="end">The ending point.</param>
        /// <param name="color">The color of this line.</param>
        public Line3D(Vector3 start, Vector3 end, Color color)
        {
            // The shorter constructor leaves Thickness at zero, so a line built with it only
            // equals another built with an explicit thickness of 0.
            Start = start;
            End = end;
            Color = color;
            Thickness = 0;
        }

        /// <summary>
        /// Constructs a new Line object.
        /// </summary>
        /// <param name="start">The starting point.</param>
        /// <param name="end">The ending point.</param>
        public Line3D(Vector3 start, Vector3 end, Color color, float thickness)
        {
            Start = start;
            End = end;
            Color = color;
            Thickness = thickness;
        }

        /// @cond EXTERN
        public override bool Equals(object obj)
        {
            // Equality compares all four fields exactly, including the float thickness, so lines
            // that differ only by rounding are unequal.
            if (obj is Line3D)
            {
                var line = (Line3D)obj;
                return (Color == line.Color) && (End == line.End) && (Start == line.Start) && (Thickness == line.Thickness);
            }
            else
            {
                return false;
            }
        }

        public static bool operator ==(Line3D x, Line3D y)
        {
            // Field comparisons are the same as in Equals, so == and Equals always agree for two
            // Line3D values.
            return (x.Color == y.Color) && (x.End == y.End) && (x.Start == y.Start) && (x.Thickness == y.Thickness);
        }

        public static bool operator !=(Line3D x, Line3D y)
        {
            // Defined as the exact negation of ==; change both together if the compared fields
            // change.
            return !(((x.Color == y.Color) && (x.End == y.End) && (x.Start == y.Start) && (x.Thickness == y.Thickness)));
        }
        /// @endcond
    }
}
