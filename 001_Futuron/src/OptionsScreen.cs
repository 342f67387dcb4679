/*
 * Builds the options menu: layered backgrounds, a box of labelled On/Off toggles for advanced
 * graphics, low resolution and sound, a language button, and Credits and back buttons. The
 * graphics and resolution toggles flip flags in Save.Options and relabel their button, while the
 * sound toggle goes through the audio manager instead. The back button and the hardware Back
 * button both write Save to SaveData.Path and then swap this screen for a new MainMenuScreen.
 * Credits swaps to CreditsScreen without writing anything. The returning flag lets only the first
 * of these swaps happen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.UI;
using Nucleus.UI.Controls;

namespace Futuron
{
    public class OptionsScreen : MenuSystem
    {
        private ButtonControl GraphicsButton;
        private ButtonControl LowResolutionButton;
        private ButtonControl SoundEnabled;
        private ButtonControl ChangeLanguage;
        private ButtonControl Uninstall;
        private ButtonControl About;

        SaveData Save;

        /// <summary>
        /// Set once a swap to the main menu or credits has been made, so later triggers neither
        /// remove this screen again nor add a second destination screen.
        /// </summary>
        bool returning = false;
        public OptionsScreen()
        {
            // The settings live in Player.Save, the one save data the in-game Save writes whole; a
            // copy read from the file here would leave Player.Save with the old ones to write back.
            // They are written to the file only on the two back paths. Leaving for credits writes
            // nothing here. The language path hands this same object to the next screen.
            Save = Player.Save;

            // The ad is repositioned and shown only when FuturonGame.HQAd exists; otherwise the
            // screen builds without ads.
            if (FuturonGame.HQAd!=null)
            {
                Rectangle rect = FuturonGame.HQAd.Bounds;
                FuturonGame.HQAd.Bounds = RectangleUtil.Center(rect, CenterPosition.Bottom);
                Core.Instance.AdManager.ShowAds();
            }

            
            Core.Instance.RenderManager2D.BackbufferColor = Color.Black;
            // Label and back-button texts come from the "menus" language database, while the
            // On/Off and Credits texts are fixed English strings.
            var db = Core.Instance.LanguageManager.GetDatabase("menus");

            var bg = this.AddControl<BackgroundControl>(new BackgroundControl(string.Concat("textures", "\\", "screens", "\\", "menu_back")));

            bg.Width = 800;
            bg.Height = 480;
            bg.Scale = Vector2.One * 0.5f;
            bg.Top = -47;

            var bg2 = this.AddControl<BackgroundControl>(new BackgroundControl(string.Concat("textures", "\\", "screens", "\\", "menu_front")));

            bg2.Width = 800;
            bg2.Height = 480;
            bg2.Scale = Vector2.One * 0.5f;


            var container = this.AddControl<BackgroundControl>(new BackgroundControl(string.Concat("textures", "\\", "ui", "\\", "itemsbox")));

            container.Left = 55;
            container.Top = 80;
            container.Width = 300f;
            container.Height = 120f;

            var advLight = this.AddControl<LabelControl>(new LabelControl());
            advLight.Text = db.GetString("advlight");
            advLight.Left = 150;
            // Label tops step by 50 (190, 240, 290, 340), while the matching button tops step by
            // 25 and then 30 (85, 110, 135, 165), so moving a row means changing its label and its
            // button separately.
            advLight.Top = 190;

            // Each toggle's starting text is read from its current setting; the top of 100 passed
            // to GetNewButton is overwritten just below.
            GraphicsButton = AddControl<ButtonControl>(GetNewButton(Save.Options.AdvancedGraphics ? "On" : "Off", 100, 100));
            GraphicsButton.Right = 100;
            GraphicsButton.Top = 85;
            GraphicsButton.Collision.OnRelease += Graphics_OnRelease;


            var lowRes = this.AddControl<LabelControl>(new LabelControl());
            lowRes.Text = db.GetString("lowres");
            lowRes.Left = 150;
            lowRes.Top = 240;

            LowResolutionButton = AddControl<ButtonControl>(GetNewButton(Save.Options.LowResolution ? "On" : "Off", 100, 100));
            LowResolutionButton.Right = 100;
            LowResolutionButton.Top = 110;
            LowResolutionButton.Collision.OnRelease += LowResolution_OnRelease;


            var sound = this.AddControl<LabelControl>(new LabelControl());
            sound.Text = db.GetString("sound");
            sound.Left = 150;
            sound.Top = 290;

            // Sound state is read from the audio manager, not from Save.Options, and this screen
            // never writes it into the save data.
            SoundEnabled = AddControl<ButtonControl>(GetNewButton(Core.Instance.AudioManager.SoundEnabled ? "On" : "Off", 100, 100));
            SoundEnabled.Right = 100;
            SoundEnabled.Top = 135;
            SoundEnabled.Collision.OnRelease += Sound_OnRelease;


            var language = this.AddControl<LabelControl>(new LabelControl());
            language.Text = db.GetString("language");
            language.Left = 150;
            language.Top = 340;

            ChangeLanguage = AddControl<ButtonControl>(GetNewButton(Save.CurrentLanguage, 100, 100));
            ChangeLanguage.Right = 100;
            ChangeLanguage.Top = 165;
            ChangeLanguage.Collision.OnRelease += ChangeLanguage_OnRelease;

            About = AddControl<ButtonControl>(GetNewButton("Credits", 100, 100));
            About.Right = 70;
            About.Bottom = 10;
            About.Collision.OnRelease += About_OnRelease;

            ButtonControl back = AddControl<ButtonControl>(GetNewButton(db.GetString("back"), 75, 10));
            back.Right = 10;
            back.Bottom = 10;
            back.Collision.OnRelease += Backbutton_OnRelease;
        }

        public override void Update()
        {
            base.Update();

            // The hardware Back button takes the same path as the on-screen back button: write the
            // save file, then return to the main menu.
            if (Core.Instance.InputManager.IsButtonPress(Buttons.Back))
            {
                SaveFile.Save(Save, SaveData.Path);
                OnEndReset();
            }
        }

        #region Events

        private void About_OnRelease(UICollisionZone2D zone, bool inside)
        {
            // Every handler acts only when inside is true, so a press that slides off the button
            // before release does nothing.
            if (inside)
            {
                OnEndAbout();
            }
        }

        private void Uninstall_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                Core.Instance.ContentManager.ModelReader.DeleteUncompressedFile(@"models\newseth2013\newseth2013.7z");
            }
        }

        private void ChangeLanguage_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                // The language screen receives this same SaveData object and is added before this
                // screen is removed; returning is not set on this path.
                var control = new LanguageSelectScreen(Save);
                Core.Instance.ControlManager.AddControl<LanguageSelectScreen>(control);
                Core.Instance.ControlManager.RemoveControl(this);
            }
        }

        private void Sound_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                // The new state is the negation of the current one, and the label is set from that
                // computed value rather than re-read from the audio manager.
                bool sound = !Core.Instance.AudioManager.SoundEnabled;

                if (sound)
                {
                    Core.Instance.AudioManager.UserChosenToListenToGame();
                }
                else
                {
                    Core.Instance.AudioManager.UserChosenNotToListenToGame();
                }

                SoundEnabled.Text = sound ? "On" : "Off";
            }
        }

        private void LowResolution_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                // Only the in-memory flag changes here; it reaches the file when one of the back
                // paths calls SaveFile.Save.
                bool low = !Save.Options.LowResolution;
                Save.Options.LowResolution = low;
                LowResolutionButton.Text = low ? "On" : "Off";
            }
        }

        private void Graphics_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                bool adv = !Save.Options.AdvancedGraphics;
                Save.Options.AdvancedGraphics = adv;
                GraphicsButton.Text = adv ? "On" : "Off";
            }
        }

        private void Backbutton_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                SaveFile.Save(Save, SaveData.Path);
                OnEndReset();
            }
        }

        /// <summary>
        /// Removes this screen before adding the new MainMenuScreen; the guard keeps a second
        /// trigger from opening another menu.
        /// </summary>
        private void OnEndReset()
        {
            if (!returning)
            {
                Core.Instance.ControlManager.RemoveControl(this);
                Core.Instance.ControlManager.AddControl<MainMenuScreen>(new MainMenuScreen());
                returning = true;
            }
        }

        private void OnEndAbout()
        {
            if (!returning)
            {
                Core.Instance.ControlManager.RemoveControl(this);
                Core.Instance.ControlManager.AddControl<CreditsScreen>(new CreditsScreen());
                returning = true;
            }
        }
        #endregion


        /// <summary>
        /// Works the same way as the load panel's button helper, but the texture names are built
        /// with backslashes under "ui". Label centring is unchanged: with Width 100, GlobalScale.X
        /// of 1 and a label 40 wide, Left = 50 - 20 = 30.
        /// </summary>
        private ButtonControl GetNewButton(string text, float left, float top)
        {
            ButtonControl button1 = new ButtonControl(100, 54);
            button1.Scale = Vector2.One * 0.5f;
            button1.ButtonTextureName = string.Concat("textures", "\\", "ui", "\\", "button_use_item");
            button1.ButtonTextureNamePress = string.Concat("textures", "\\", "ui", "\\", "button_use_item_hover");
            button1.Text = text;
            button1.Left = left;
            button1.Top = top;
            button1.Label.Top = ((button1.Height / 2f) * UIControl.GlobalScale.Y) - (button1.Label.Height / 2f);
            button1.Label.Left = (button1.Width / 2f) * UIControl.GlobalScale.X - (button1.Label.Width / 2f);
            button1.Label.Color = Color.White;

            return button1;
        }
    }
}
