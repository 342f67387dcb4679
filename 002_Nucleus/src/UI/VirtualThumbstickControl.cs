/*
 * Draws an on-screen thumbstick for the left or right stick, chosen by IsRight, from the input
 * manager's VirtualThumbsticks. Nothing is drawn until that stick has a centre. Then a translucent
 * background is centred there, and the knob picture is drawn displaced by the stick offset. Both
 * textures come from fixed content paths in LoadContent, which must run before drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus;
using Nucleus.Rendering;

namespace Nucleus.UI
{
    public class VirtualThumbstickControl : UIControl
    {
        public bool IsRight { get; set; }

        public VirtualThumbsticks VirtualThumbsticks 
        {
            get { return Core.Instance.InputManager.VirtualThumbsticks; } 
        }

        public VirtualThumbstickControl()
        {
            RealSize = new Vector2(70, 70);
            AnalogicSize = new Vector2(50, 50);
        }

        public Texture2D AnalogicPicture { get; set; }
        public float AnalogicScale { get; set; }
        public Vector2 AnalogicSize { get; set; }
        public float Size 
        {
            get { return size; }
        }
        /// <summary>
        /// Pixels the knob moves per unit of stick offset.
        /// </summary>
        protected float size = 50;

        /// <summary>
        /// AnalogicSize * scale
        /// </summary>
        public Vector2 AnalogicCurrentSize
        {
            get
            {
                return AnalogicSize * Scale;
            }
        }
        public Texture2D Background { get; set; }

        public override void LoadContent () 
        {
            base.LoadContent();
            Background = Core.Instance.ContentManager.Load<Texture2D>("textures\\ui\\gameplay\\thumbstick\\thumbstickback");
            AnalogicPicture = Core.Instance.ContentManager.Load<Texture2D>("textures\\ui\\gameplay\\thumbstick\\thumbstick");
        }

        public override void CustomDraw(IDrawer2D drawer)
        {
            base.CustomDraw(drawer);
            Vector2 center = Vector2.Zero;
            Vector2 offset = Vector2.Zero;

            // The left stick is read only when this is the left control; otherwise the right
            // stick's values are taken if it has a centre. The later test decides whether anything
            // is drawn, so values read here for the wrong stick are never used.
            if(this.VirtualThumbsticks.LeftThumbstickCenter != null && !IsRight)
            {
                center = (Vector2)this.VirtualThumbsticks.LeftThumbstickCenter;
                offset = this.VirtualThumbsticks.LeftThumbstick;
            }
            else if (this.VirtualThumbsticks.RightThumbstickCenter != null)
            {
                center = (Vector2)this.VirtualThumbsticks.RightThumbstickCenter;
                offset = this.VirtualThumbsticks.RightThumbstick;
            }

            if((this.VirtualThumbsticks.LeftThumbstickCenter != null && !IsRight) || 
               (this.VirtualThumbsticks.RightThumbstickCenter != null && IsRight))
            {

                // The background is centred on the stick centre at the control's current size,
                // with alpha 230.
                drawer.Draw(Background, new Rectangle((int)center.X - (int)(CurrentSize.X / 2), (int)center.Y - (int)(CurrentSize.Y / 2)
                               , (int)CurrentSize.X, (int)CurrentSize.Y), null, new Color(255, 255, 255, 230), 0, Vector2.Zero, SpriteEffects.None, 0);

                // The knob is centred on centre + offset × size, e.g. an offset of (0.5, 0) moves
                // it 25 pixels right; its size is AnalogicCurrentSize.
                drawer.Draw(AnalogicPicture, new Rectangle((int)(center.X - (AnalogicCurrentSize.X / 2) + offset.X * size), (int)(center.Y - (AnalogicCurrentSize.Y / 2) + offset.Y * size),
                                        (int)AnalogicCurrentSize.X, (int)AnalogicCurrentSize.Y), null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);
            }

        }
    }
}
