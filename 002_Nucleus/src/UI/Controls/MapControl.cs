/*
 * Shows a map image as a UI control. LoadContent loads the texture through the content manager,
 * and CustomDraw stretches it over Bounds with no tint. The constructor sets a 353 by 353 real
 * size at 0.2 scale, with Right and Top set to zero.
 */
namespace Nucleus.UI.Controls
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Nucleus.Rendering;

    public class MapControl : UIControl
    {
        public Texture2D MapTexture { get; set; }

        public MapControl()
        {
            RealSize = new Vector2(353, 353);
            Scale = Vector2.One * 0.2f;
            Right = 0;
            Top = 0;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            MapTexture = Core.Instance.ContentManager.Load<Texture2D>("textures/ui/gameplay/gps/gps");
        }

        public override void CustomDraw(IDrawer2D drawer)
        {
            drawer.Draw(MapTexture, Bounds, Color.White);
        }

    }
}
