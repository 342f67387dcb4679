/*
 * Clickable control drawn with a background texture that switches to a pressed texture while
 * pressed or selected, with a child LabelControl for its text. Presses and releases come through
 * UIControl's collision callbacks and are passed to the OnClick and OnRelease handler lists; a
 * release counts only when inside and visible. Setting a texture name loads the texture at once
 * from the content manager, and LoadContent loads again from the stored names.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Nucleus.Rendering;
namespace Nucleus.UI.Controls
{
    public class ButtonControl : UIControl
    {
        public bool KeepSelected { get; set; }
        public ButtonControl()
            : this(42, 42)
        {
        }
        private string buttonTextureName = string.Empty;
        private string buttonTextureNamePress = string.Empty;
        public List<Action<ButtonControl>> OnClick = new List<Action<ButtonControl>>();
        public List<Action<ButtonControl>> OnRelease = new List<Action<ButtonControl>>();
        /// <summary>
        /// RealSize is set before CurrentSize, so the CurrentSize setter divides by the new size
        /// and Scale becomes 1 on each positive axis: 42 by 42 gives 42/42 = 1.
        /// </summary>
        public ButtonControl(float width, float height)
        {
            RealSize = new Vector2(width, height);
            CurrentSize = RealSize;
            ButtonTextureName = "textures/ui/gameplay/actionbuttons/smallbutton";
            ButtonTextureNamePress = "textures/ui/gameplay/actionbuttons/smallbuttonshine";
            Label = this.AddControl<LabelControl>("Label", new LabelControl());
            Label.Left = 3;
            Label.Top = 2;
            ShowBackground = true;
        }
        
        public string Text
        {
            get
            {
                return Label.Text;
            }
            set
            {
                Label.Text = value;
            }
        }
        
        public void CentralizeLabel()
        {
            // Centers in scaled pixels: with Height 42, GlobalScale.Y 2 and a label 10 high, Top =
            // 42 - 5 = 37, truncated to an int by the Top setter.
            Label.Top = this.Height / 2 * GlobalScale.Y - Label.Height / 2;
            Label.Left = this.Width / 2 * GlobalScale.X - Label.Width / 2;
        }
        public string ButtonTextureName
        {
            get
            {
                return buttonTextureName;
            }
            set
            {
                buttonTextureName = value;
                // A null or empty name clears the texture but is still stored as the name.
                if (string.IsNullOrEmpty(value))
                {
                    ButtonTexture = null;
                    return;
                }
                ButtonTexture = Core.Instance.ContentManager.Load<Texture2D>(value);

            }
        }
        protected virtual void EndLoadingButtonTexture(object tex, object state)
        {
            ButtonTexture = (Texture2D)tex;
        }
        public string ButtonTextureNamePress
        {
            get
            {
                return buttonTextureNamePress;
            }
            set
            {
                buttonTextureNamePress = value;
                if (string.IsNullOrEmpty(value))
                {
                    ButtonTexturePress = null;
                    return;
                }
                ButtonTexturePress = Core.Instance.ContentManager.Load<Texture2D>(value);

            }
        }
        protected virtual void EndLoadingButtonPressTexture(object tex, object state)
        {
            ButtonTexturePress = (Texture2D)tex;
        }
        public Texture2D ButtonTexture { get; set; }
        public Texture2D ButtonTexturePress { get; set; }
        public bool Selected { get; set; }

        public LabelControl Label { get; set; }

        public bool ShowBackground
        {
            get;
            set;
        }
        public override void LoadContent()
        {
            base.LoadContent();
            // Assigning the stored names back runs the setters again, reloading both textures;
            // empty names are skipped so they don't clear a texture set directly.
            if (!string.IsNullOrEmpty(buttonTextureName)) ButtonTextureName = buttonTextureName;
            if (!string.IsNullOrEmpty(buttonTextureNamePress)) ButtonTextureNamePress = buttonTextureNamePress;
        }
        public override void __Collision_OnPress(UICollisionZone2D zone)
        {
            // The base call sets CurrentState to Pressed before the handlers run, so they see
            // IsPress as true.
            base.__Collision_OnPress(zone);
            for (int i = 0; i < OnClick.Count; i++) OnClick[i](this);

        }

        public override void __Collision_OnRelease(UICollisionZone2D zone, bool inside)
        {
            base.__Collision_OnRelease(zone, inside);
            if (KeepSelected)
            {
                // With KeepSelected, an inside, visible release marks the button selected; it
                // stays selected until something assigns Selected false.
                if (inside && IsVisible) Selected = true;
            }

            if (inside && IsVisible)
            {
                for (int i = 0; i < OnRelease.Count; i++) OnRelease[i](this);
            }
                
        }
        public override void CustomDraw(IDrawer2D drawer)
        {
            // Nothing is drawn while disabled; the texture is drawn after the base drawing, and a
            // missing texture for the current state is skipped.
            if (Enabled)
            {
                if (Visible)
                    base.CustomDraw(drawer);
                if (CurrentState == ButtonState.Pressed || Selected)
                {
                    if (ButtonTexturePress != null) if (Visible) drawer.Draw(ButtonTexturePress, Bounds, Color.White);
                }
                else
                {
                    if (ButtonTexture != null) if (Visible) drawer.Draw(ButtonTexture, Bounds, Color.White);
                }
            }
        }

    }
}
