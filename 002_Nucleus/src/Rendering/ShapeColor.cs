using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    /// <summary>
    /// An object queued on the ShapeDrawer together with the color it is drawn in.
    /// </summary>
    public class ShapeColor
    {
        /// <summary>
        /// The shape to draw (BoundingBox, BoundingSphere, Line3D, ...); its type picks the IShape.
        /// </summary>
        public object Object { get; set; }

        /// <summary>
        /// The color of the shape.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Filled rather than wireframe.
        /// </summary>
        public bool Solid { get; set; }
    }
}
