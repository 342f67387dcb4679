/*
 * Nucleus3DEngine
 * UI - Control de SP
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.UI
{
    public class SPControl : UIControl
    {
        private string barTexture = "";

        /// <summary>
        /// The texture name is only stored here and is loaded later in LoadContent.
        /// </summary>
        public SPControl(string barTex)
        {
            barTexture = barTex;
            RealSize = new Vector2(602, 45);
            Scale = Vector2.One * 0.2f;
            SP = 100;
        }

        /// <summary>
        /// The SP of the character (0-100)
        /// </summary>
        public int SP
        { get; set; }

        #region Data
        /// <summary>
        /// Barra do sp.
        /// </summary>
        public Texture2D BarraSPTexture
        { get; set; }
        #endregion

        #region Core
        /// <summary>
        /// Carregue seu conteúdo aqui.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            BarraSPTexture = Core.Instance.ContentManager.Load<Texture2D>(barTexture);

            // The name is cleared after loading, so a second call to LoadContent passes null to
            // Load.
            barTexture = null;
        }

        /// <summary>
        /// Use esse método para redesenhar o controle.
        /// </summary>
        public override void CustomDraw(Rendering.IDrawer2D drawer)
        {
            base.CustomDraw(drawer);

            var MyBounds = this.Bounds;

            var resolutionFactor = Core.Instance.RenderManager2D.CustomResolutionFactor;
            // The width grows with SP as a percentage. With CurrentSize.X 120, a factor of 1,
            // GlobalScale 1 and SP 50, the width is 120/100*50 = 60. SP above 100 draws wider than
            // the control.
            MyBounds.Width = (int)(((this.CurrentSize.X * resolutionFactor.X) / 100f) * (this.SP * UIControl.GlobalScale.X));

            drawer.Draw(BarraSPTexture, MyBounds, Color.White);
        }
        #endregion
    }
}
