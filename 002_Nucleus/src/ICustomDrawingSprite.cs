/*
 * An I2D sprite that draws itself through a supplied IDrawer2D.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;

namespace Nucleus
{
    public interface ICustomDrawingSprite : I2D
    {
        void CustomDraw(IDrawer2D drawer);
    }
}
