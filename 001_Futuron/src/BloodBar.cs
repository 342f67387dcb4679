using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using Nucleus.Rendering;
using Nucleus.UI;

namespace Futuron
{
    /// <summary>
    /// Health bar drawn above a character, with its width scaled to the character's HP percent.
    /// </summary>
    public class BloodBar : UIControl
    {
        private Character character;
        public Texture2D HPTexture { get; set; }

        public BloodBar(Character character) : base()
        {
            this.character = character;
            HPTexture = Core.Instance.ContentManager.Load<Texture2D>("textures\\ui\\gameplay\\statusbar\\hpbar");

            // Full texture size in pixels; the 0.05 scale shrinks it to about 38 by 3.5 units.
            RealSize = new Vector2(759, 70);
            Scale = Vector2.One * 0.05f;
        }

        public override void Update()
        {
            Vector2 resolution = Core.Instance.RenderManager2D.CustomResolutionFactor;

            //Get the position of the name in screen with Y offset
            Vector3 charHeadPos = (character.Position + (character.Height + 30) * Vector3.Up);
            //X offset is the half of the border image
            origin = charHeadPos.ToVector2();
            // Shifts left by half the drawn width (full HP), which CustomDraw scales by
            // GlobalScale, so the bar is centred over the head.
            origin.X -= this.Width * GlobalScale.X * resolution.X / 2f;

            //Update the base with given offset
            base.Update();
        }

        public override void CustomDraw(IDrawer2D drawer)
        {
            // Skips drawing while there is no 3D camera or the character lies outside the view
            // frustum.
            if (Core.Instance.CameraManager.Camera3D != null && Core.Instance.CameraManager.Camera3D.Frustum.Intersects(character.Bounds))
            {
                base.CustomDraw(drawer);

                Rectangle destRect = new Rectangle((int)origin.X, (int)origin.Y, 0, (int)Height);
                // HPPercent runs from 0 to 100, so CurrentSize.X of 38 at 50 percent and a scale
                // of 1 gives a width of 19.
                destRect.Width = (int)((CurrentSize.X / 100) * (character.Attributes.HPPercent * GlobalScale.X));

                drawer.Draw(HPTexture, destRect, Color.White);
            }
        }
    }
}
