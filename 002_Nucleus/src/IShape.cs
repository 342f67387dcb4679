using Microsoft.Xna.Framework.Graphics;

using Nucleus.Rendering;

namespace Nucleus
{
    /// <summary>
    /// Interface for a shape that can be drawn by the <see cref="ShapeDrawer"/>.
    /// </summary>
    public interface IShape
    {
        bool UseVertexColor { get; set; }

        /// <summary>
        /// The effect is passed in, so one effect can serve many shapes.
        /// </summary>
        void Draw(ShapeColor shape, ICamera3D camera, ShapeDrawer drawer, Effect effect);
    }
}
