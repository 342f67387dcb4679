/*
 * Shows a pause panel with four buttons in a two-by-two grid: load and save on top, resume and
 * main menu below. The first three labels come from the "optionsui" language database. The panel
 * starts disabled. Load switches to the parent MenuControl's LoadGameScreen and hides this panel.
 * Save opens a SavingOverlay and disables the panel until Draw sees the overlay disable itself.
 * Resume hides the parent. Main menu asks for confirmation, adds a new MainMenuScreen and ends the
 * current game.
 */
using System.Text;
using Nucleus.UI;
using Nucleus;
using Microsoft.Xna.Framework;
using Nucleus.UI.Controls;

namespace Futuron
{
    public class OptionsScreenControl : UIControl
    {

        /// <summary>
        /// Kept after a save so Draw can tell when the overlay has finished.
        /// </summary>
        protected SavingOverlay Overlay;

        private ButtonControl loadButton;
        private LanguageDatabase options;
        public OptionsScreenControl()
        {
            this.Enabled = false;
            options = Core.Instance.LanguageManager.GetDatabase("optionsui");
            string loadText = options.GetString("carregar");
            // The other buttons are placed relative to this one: save to its right, resume below
            // it, main menu below and to the right.
            this.loadButton = AddControl<ButtonControl>(GetNewButton(loadText, 75, 70));
            loadButton.Collision.OnRelease += loadButton_OnRelease;

            ButtonControl save = AddControl<ButtonControl>(GetNewButton(options.GetString("save"), loadButton.Left + loadButton.Width, 70));
            save.Collision.OnRelease += SaveButton_OnRelease;

            ButtonControl resume = AddControl<ButtonControl>(GetNewButton(options.GetString("resume"), 75, loadButton.Height + loadButton.Top));
            resume.Collision.OnRelease += ResumeButton_OnRelease;

            // This label is a fixed string, not looked up in the language database.
            ButtonControl exit = AddControl<ButtonControl>(GetNewButton("Main Menu", loadButton.Left + loadButton.Width, loadButton.Height + loadButton.Top));
            exit.Collision.OnRelease += ExitButton_OnRelease;

        }

        private void ExitButton_OnRelease(Nucleus.UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                // The message box blocks until the user answers; only OK leaves for the menu.
                if (System.Windows.MessageBox.Show("Are you sure?", "CONFIRM BACK TO MAIN MENU",System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
                {
                    MenuReturn();
                }
            }
        }

        private void MenuReturn()
        {
            MainMenuScreen next = new MainMenuScreen();
            Core.Instance.ControlManager.AddControl<MainMenuScreen>(next);
            SceneBase.Current.EndGame();
        }

        private void loadButton_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                // The parent must be a MenuControl, since its LoadGameScreen is used straight
                // away.
                MenuControl control = this.ParentControl as MenuControl;
                control.LoadGameScreen.Enabled = control.LoadGameScreen.Visible = true;
                control.LoadGameScreen.LoadGame.Refresh();
                this.Enabled = this.Visible = false;
            }
        }
        private void SaveButton_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                // A new overlay is made for every save; this panel stays disabled while it runs.
                Overlay = new SavingOverlay();
                this.Enabled = false;
                Core.Instance.ControlManager.AddControl<SavingOverlay>(Overlay);
             
            }
        }


        private void ResumeButton_OnRelease(UICollisionZone2D zone, bool inside)
        {
                // Hides the parent menu only; this panel's own Enabled flag is left as it is.
                if (inside && ParentControl != null)
                {
                    ParentControl.Visible = false;
                }
        }

        private ButtonControl GetNewButton(string text, float left, float top)
        {
            // Built at 240 by 129 and drawn at half scale.
            ButtonControl control = new ButtonControl(240, 129);
            control.Scale = Vector2.One * 0.5f;
            control.ButtonTextureName = "textures\\ui\\button_use_item";
            control.ButtonTextureNamePress = "textures\\ui\\button_use_item_hover";
              control.Text = text;
            control.Left = left;
            control.Top = top;
            // Centres the label: half the button size times the global UI scale, minus half the
            // label size, on each axis.
            control.Label.Top = control.Height / 2 * UIControl.GlobalScale.Y
             - control.Label.Height / 2;

            control.Label.Left = control.Width / 2 * UIControl.GlobalScale.X
                 - control.Label.Width / 2;
            control.Label.Color = Color.White;
            return control;
        }

        public override void Draw()
        {
            base.Draw();
            // Overlay is not cleared once the save finishes, so from then on each draw sets
            // Enabled back to true.
            if (Overlay != null)
            {
                if (!Overlay.Enabled)
                {
                    this.Enabled = true;
                }
            }
        }
    }
}
