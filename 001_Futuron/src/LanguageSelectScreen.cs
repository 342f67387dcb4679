/*
 * Shows flag buttons that choose the game's language. A release inside a flag loads that culture
 * and stores it in both the standalone save and the in-game save. It then opens the main menu, or
 * the installation screen if the game is not installed. If the shared ad exists, it is moved to
 * the bottom and ads are shown while this screen is built. The Back button closes the application
 * when this is the start screen, and otherwise returns to the options screen.
 */
using Futuron.Quest;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.UI;
using Nucleus.UI.Controls;

namespace Futuron
{
    public class LanguageSelectScreen : ScrollContainerControl
    {
        public BackgroundControl flag_Brazil;
        public BackgroundControl flag_USA;
        public BackgroundControl flag_Spain;
        private SaveData save;

        public LanguageSelectScreen(SaveData Save)
        {
            this.save = Save;

            if (FuturonGame.HQAd != null)
            {
                // The ad's bounds are rebuilt from its size alone and anchored at the bottom
                // centre before the ads are shown.
                var HQRec =  RectangleUtil.ZeroPosition(FuturonGame.HQAd.Bounds);
                FuturonGame.HQAd.Bounds = RectangleUtil.Center(HQRec, CenterPosition.Bottom);
                Core.Instance.AdManager.ShowAds();
            }

            flag_Brazil = new BackgroundControl("textures\\flags\\brasil");
            flag_Brazil.Collision.OnRelease += flag_Brazil_OnRelease;
            flag_Brazil.Bounds = new Rectangle(10, 75, 100, 100);
            this.AddControl(flag_Brazil);

            flag_USA = new BackgroundControl("textures\\flags\\usa");
            flag_USA.Bounds = new Rectangle(130, 75, 100, 100);
            flag_USA.Collision.OnRelease += flag_USA_OnRelease;
            this.AddControl(flag_USA);
        }

        /// <summary>
        /// Acts only when the press is released inside the flag, so dragging off the flag before
        /// letting go selects nothing.
        /// </summary>
        public virtual void flag_Brazil_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                RunGame("pt-br");
            }
        }

        public virtual void flag_USA_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                RunGame("en-us");
            }
        }

        public override void Update()
        {
            base.Update();

            if (Core.Instance.InputManager.IsButtonPress(Buttons.Back))
            {
                if (IsStartScreen) Core.Instance.Exit();
                else OnEndReset();
            }
        }

        /// <summary>
        /// Back can still be read as pressed in a later Update before the removal takes effect, so
        /// this flag ensures only one OptionsScreen is added.
        /// </summary>
        private bool returning = false;

        private void OnEndReset()
        {
            if (!returning)
            {
                Core.Instance.ControlManager.RemoveControl(this);
                Core.Instance.ControlManager.AddControl(new OptionsScreen());
                returning = true;
            }
        }

        public bool IsStartScreen { get; set; }

        /// <summary>
        /// The screen removes itself first and loads the language before saving, so the next screen
        /// is built in the chosen culture.
        /// </summary>
        private void RunGame(string culture)
        {
            Core.Instance.ControlManager.RemoveControl(this);
            Core.Instance.LanguageManager.LoadLanguage(culture);

            // Whether the game is installed decides which screen follows: MainMenuScreen if it is,
            // InstallationScreen if not.
            bool gameInstalled = FuturonResources.IsGameInstalled();
            save.CurrentLanguage = culture;
            SaveFile.Save(save, SaveData.Path);
            // A game save writes the game's own copy of the save (Player.Save), so that copy
            // takes the choices too.
            Player.Save.CurrentLanguage = culture;
            Player.Save.Options = save.Options;

            if (gameInstalled)
                Core.Instance.ControlManager.AddControl(new MainMenuScreen());
            else
                Core.Instance.ControlManager.AddControl(new InstallationScreen());
        }
    }
}
