/*
 * Common 2D contract: origin, bounding rectangle and a nullable mask rectangle; NButton and
 * NTextBox implement it through ICustomDrawingSprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Nucleus
{
    public interface I2D
    {
        Vector2 Origin 
        {
            get;
            set;
        }

        Rectangle Bounds
        {
            get;
            set;
        }

        Rectangle? Mask
        {
            get;
            set;
        }
    }
}
