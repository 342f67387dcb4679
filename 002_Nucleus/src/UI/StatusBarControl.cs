/*
 * Status bar control made of a background texture with HP and SP child bars. The constructor fixes
 * the real size, scales it down, and gives both children their own origin and the same scale; HP
 * and SP just forward to those children. The background is loaded in LoadContent and drawn over
 * Bounds after the base drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;

namespace Nucleus.UI
{
    public class StatusBarControl : UIControl
    {
        public HPControl HPControl
        {
            get;
            protected set;
        }

        public SPControl SPControl
        {
            get;
            protected set;
        }

        public StatusBarControl() : base()
        {
            this.RealSize = new Vector2( 864, 197 );
            this.Scale = Vector2.One * 0.2F;
            HPControl = AddControl<HPControl>( "HPControl", new HPControl( "textures\\ui\\gameplay\\statusbar\\hpbar" ) );
            HPControl.Origin = new Vector2( 7, 3 );
            // Vector2 is a value type, so the children get a copy and later changes to Scale do
            // not reach them.
            HPControl.Scale = Scale;
            SPControl = AddControl<SPControl>( "SPControl", new SPControl( "textures\\ui\\gameplay\\statusbar\\spbar" ) );
            SPControl.Origin = new Vector2( 27, 23 );
            SPControl.Scale = Scale;
        }

        public Texture2D BackgroundTexture
        {
            get;
            set;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // BackgroundTexture stays null until this runs.
            BackgroundTexture = Core.Instance.ContentManager.Load<Texture2D>( "textures\\ui\\gameplay\\statusbar\\statusbar" );
        }

        public override void Update()
        {
            base.Update();
        }

        public int HP
        {
            // Reads and writes go straight to the child controls, which hold the values.
            get { return HPControl.HP; }
            set { HPControl.HP = value; }
        }

        public int SP
        {
            get { return SPControl.SP; }
            set { SPControl.SP = value; }
        }

        public override void CustomDraw( IDrawer2D drawer )
        {
            base.CustomDraw( drawer );
            drawer.Draw( BackgroundTexture, Bounds, Color.White );
        }
    }
}
