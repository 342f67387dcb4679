/*
 * Draws a health bar as a texture stretched over a width proportional to HP. The texture path
 * given to the constructor is loaded in LoadContent, which has to run before CustomDraw uses
 * HPTexture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;

namespace Nucleus.UI
{
    public class HPControl : UIControl
    {
        string barTexPlace;

        public HPControl(string barTex)
        {
            this.barTexPlace = barTex;
            RealSize = new Vector2(759f,70f);
            Scale = new Vector2(0.2f);
            HP = 100;
        }

        public int HP { get; set; }
        public Texture2D HPTexture { get; set; }

        public override void LoadContent()
        {
            base.LoadContent();
            HPTexture = Core.Instance.ContentManager.Load<Texture2D>(barTexPlace);
            // Only the loaded texture is kept afterwards.
            barTexPlace = null;
        }

        public override void CustomDraw(IDrawer2D drawer)
        {
            base.CustomDraw(drawer);

            //calc width
            var factor = Core.Instance.RenderManager2D.CustomResolutionFactor;
            var rect = Bounds;
            // One HP is a hundredth of the current width after resolution scaling, times
            // GlobalScale.X. For example, width 150, factor 1, scale 1 and HP 40 give 60 pixels,
            // and HP 100 fills the width at unit GlobalScale. The result is truncated to int.
            rect.Width = (int)(((CurrentSize.X * factor.X) / 100) * (HP * GlobalScale.X));
            drawer.Draw(HPTexture, rect, Color.White);
        }
    }
}
