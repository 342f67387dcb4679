/*
 * Runs the main menu: it builds a background with four buttons, a front layer and menu music, and
 * in trial mode shows an ad. Each of the play, load and options buttons stores its entry from
 * MenuItems, removes this screen from the control manager and calls OnEndReset. OnEndReset opens
 * the next screen either through a LoadingScreen or by creating its type directly. Exit and the
 * Back button end the game.
 */
using System;
using Futuron.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.Rendering;
using Nucleus.UI.Controls;
using Microsoft.Xna.Framework.Graphics;

namespace Futuron
{
    public class MainMenuScreen : Nucleus.UI.UIControl
    {
        // Menu items defined in the Nut itself
        readonly MenuEntry[] MenuItems = new[]
        {
            new MenuEntry("GamePlay", "", typeof(GamePlayScreen), true),
            new MenuEntry("LoadGame", "", typeof(LoadGameScreen), false),
            new MenuEntry("Options", "", typeof(OptionsScreen), false)
        };

        /// <summary>
        /// Set by the button handlers just before OnEndReset reads it.
        /// </summary>
        private MenuEntry entry;

        BackgroundControl background;

        /// <summary>
        /// Milliseconds accumulated over updates, used to ignore Back right after the menu appears.
        /// </summary>
        int elapsedMilliseconds;
        
        public MainMenuScreen()
        {
            // The ad is made once and kept in the static FuturonGame.HQAd; later menus only call
            // ShowAds to show it again.
            if (Core.Instance.RunningTrial)
            {
                if (FuturonGame.HQAd == null)
                {
                    FuturonGame.HQAd = Core.Instance.AdManager.MakeAd(FuturonGame.ApplicationId, FuturonGame.AdUnitId, Nucleus.Advertising.AdProvider.Microsoft, new Rectangle(160, 390, 480, 80), true);
                }
                else
                {
                    Core.Instance.AdManager.ShowAds();
                }
            }

            var database = Core.Instance.LanguageManager.GetDatabase("menus");

            Core.Instance.RenderManager2D.BackbufferColor = Color.Black;
            background = this.AddControl(new BackgroundControl("textures\\screens\\menu_back"));
            background.Width = 800;
            background.Height = 480;
            background.Scale = Vector2.One * 0.5f;

            //Jogar
            var gamePlayButton = background.AddControl(GetNewButton(database.GetString("newgame"), 20, 95));
            gamePlayButton.Collision.OnRelease += this.GamePlaySelected;

            //Carregar
            var loadButton = background.AddControl(GetNewButton(database.GetString("loadgame"), gamePlayButton.Left + gamePlayButton.Width, gamePlayButton.Top));
            loadButton.Collision.OnRelease += LoadButton_OnRelease;

            //Opções
            var optionButton = background.AddControl(GetNewButton(database.GetString("options"), loadButton.Left + loadButton.Width, loadButton.Top));
            optionButton.Collision.OnRelease += this.OptionButton_OnRelease; ;

            //Sair
            var exitButton = background.AddControl(GetNewButton(database.GetString("exit"), optionButton.Left + optionButton.Width, optionButton.Top));
            exitButton.Collision.OnRelease += this.ExitButton_OnRelease;

            var front = this.AddControl(new BackgroundControl("textures\\screens\\menu_front"));
            front.Width = 800;
            front.Height = 480;
            front.Scale = Vector2.One * 0.5f;
            
            FuturonGame.SoundManager.LoadMenuSound();
        }

        public override void Update()
        {
            base.Update();

            // Adds only the milliseconds component of the frame's elapsed time; at 16 ms per frame
            // the total passes 500 after 32 updates, so Back has no effect before then.
            elapsedMilliseconds += Core.Instance.GameTime.ElapsedGameTime.Milliseconds;
            if (Core.Instance.InputManager.IsButtonPress(Buttons.Back) && elapsedMilliseconds > 500)
            {
                Core.Instance.Exit();
            }
        }
        
        void ExitButton_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                Core.Instance.Exit();
            }
        }

        void OptionButton_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                entry = this.MenuItems[2]; //Opções
                Core.Instance.ControlManager.RemoveControl(this);
                this.OnEndReset();
            }
        }

        void GamePlaySelected(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                // With saves present, the last one in the list becomes the current save before
                // gameplay starts; with none, CurrentSave is left as it was.
                if (Player.Save.Saves.Count > 0)
                {
                    Player.Save.CurrentSave = Player.Save.Saves[Player.Save.Saves.Count - 1];
                }

                entry = this.MenuItems[0]; //GamePlay
                // The menu removes itself first, so the next screen is added to the control
                // manager without the menu still in it.
                Core.Instance.ControlManager.RemoveControl(this);
                this.OnEndReset();
            }
        }

        void LoadButton_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                entry = this.MenuItems[1]; //Carregar
                Core.Instance.ControlManager.RemoveControl(this);
                this.OnEndReset();
            }
        }

        void OnEndReset()
        {
            // Entries flagged NeedsLoading go through a LoadingScreen, which is added to the
            // control manager before Load is handed the entry.
            if (entry.NeedsLoading)
            {
                var ls = new LoadingScreen();
                Core.Instance.ControlManager.AddControl(ls);

                ls.Load(entry);
            }
            else
            {
            // Creates the screen by reflection, so ScreenType needs a public parameterless
            // constructor and must implement IControl or the cast throws.
            var m = (IControl)Activator.CreateInstance(entry.ScreenType);
            Core.Instance.ControlManager.AddControl(m);
        }
        }

        ButtonControl GetNewButton(String text, float left, float top)
        {
            var button = new ButtonControl(180, 97);
            button.Scale = Vector2.One * 0.5f;

            button.ButtonTextureName = @"textures\ui\button_use_item";
            button.ButtonTextureNamePress = @"textures\ui\button_use_item_hover";

            button.Text = text;
            
            button.Left = left;
            button.Top = top;
            
            button.CentralizeLabel();
            button.Label.Color = Color.White;

            return button;
        }

    }
}
