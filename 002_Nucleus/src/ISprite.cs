/*
 * Describes everything needed to draw one 2D sprite: a texture or text with its font, position,
 * origin, color, rotation, outline, shadow width and color, an optional effect, source rectangle
 * and bounds color, and a visibility mode. UseCamera and CustomCamera choose the camera the sprite
 * is drawn through.
 */
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;

namespace Nucleus
{
    public interface ISprite : I2D
    {
        Rectangle? SourceRectangle { get; set; }
        ICamera2D CustomCamera { get; set; }
        bool UseCamera { get; set; }

        Effect Effect { get; set; }
        int Outline { get; set; }

        object Font { get; set; }

        string Text { get; set; }

        Vector2 Position { get; set; }
        Color Color { get; set; }
        int Shadow { get; set; }
        Color ShadowColor { get; set; }
        Vector2 Origin { get; set; }

        Texture2D Texture { get; set; }

        Color? BoundsRectangleColor { get; set; }

        SpriteVisibility Visibility { get; set; }

        float RotationAngle { get; set; }
    }
}
