/*
 * Builds a UI panel with a background image and three child buttons named ActionButton,
 * SpecialButton1 and SpecialButton2, and reports whether each is pressed. The background path is
 * stored at construction and loaded in LoadContent. LoadContent must run before CustomDraw, which
 * draws the image stretched over Bounds.
 */
using Microsoft.Xna.Framework;
using Nucleus.Rendering;
using Nucleus.Input;
using Nucleus.UI.Controls;

namespace Nucleus.UI.Controls {
    public class ActionGroupControl : UIControl {
        string backgroundPlace;

        public ActionGroupControl(string backgroundTex) {
            backgroundPlace = backgroundTex;
            // Through Scale, the panel is drawn at half of its 411 by 288 size.
            this.RealSize = new Vector2(411, 288);
            this.Scale = Vector2.One * 0.5f;
            this.Origin = new Vector2(280, 130);

            this.AddControl<ButtonControl>("ActionButton", new ButtonControl());
            this.AddControl<ButtonControl>("SpecialButton1", new ButtonControl());
            this.AddControl<ButtonControl>("SpecialButton2", new ButtonControl());

            // These GetControl names must match the names given to AddControl above.
            this.GetControl<ButtonControl>("ActionButton").Origin = new Vector2(35, 65);
            this.GetControl<ButtonControl>("SpecialButton1").Origin = new Vector2(80, 65);
            this.GetControl<ButtonControl>("SpecialButton2").Origin = new Vector2(80, 20);
        }

        public Microsoft.Xna.Framework.Graphics.Texture2D BackgroundTexture { get; set; }

        public override void LoadContent() {
            base.LoadContent();
            BackgroundTexture = Core.Instance.ContentManager.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(backgroundPlace);
        }

        public bool IsKeyDownActionButton {
            get {
                // Looks the button up by the name added in the constructor and reads its pressed
                // state.
                IControl con = this["ActionButton"];
                return    (con as ButtonControl).IsPressed;
            }
        }

        public bool IsKeyDownSpecialButton1 {
            get {
                IControl con = this["SpecialButton1"];
                return    (con as ButtonControl).IsPressed;
            }
        }

        public bool IsKeyDownSpecialButton2 {
            get {
                IControl con = this["SpecialButton2"];
                return    (con as ButtonControl).IsPressed;
            }
        }

        public override void CustomDraw(IDrawer2D drawer) {
            drawer.Draw(BackgroundTexture, Bounds, Color.White);
        }
    }
}
