/*
 * Shows the saved-game list over two half-scale background layers and decides where to go when the
 * screen closes. Back, by on-screen button or gamepad Back, removes the screen and opens
 * MainMenuScreen. Load, with a save selected, builds a GamePlay menu entry, opens it directly or
 * through a LoadingScreen, and removes the screen. OnEndReset reads the returning flag and the
 * gameplay entry to choose the next screen.
 */
using System;
using Nucleus.UI.Controls;
using Nucleus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Nucleus.UI;
using Futuron.Screens;
using Futuron.Quest;
using Microsoft.Xna.Framework.Media;

namespace Futuron
{
    public class LoadGameScreen : MenuSystem
    {
        private LoadGameControl loadGame;
        public SaveData Save;
        private MenuEntry gameplay = null;
        private bool returning = false;

        public LoadGameScreen()
        {
            // When an ad control exists, it is moved to the bottom-left of the screen and ads are
            // shown.
            if (FuturonGame.HQAd != null)
            {
                Rectangle rect = RectangleUtil.ZeroPosition(FuturonGame.HQAd.Bounds);
                FuturonGame.HQAd.Bounds = RectangleUtil.Center(rect, CenterPosition.BottomLeft);
                Core.Instance.AdManager.ShowAds();
            }

            var bg = this.AddControl(new BackgroundControl("textures\\screens\\menu_back"));
            bg.Width = 800; bg.Height = 480;
            bg.Scale = Vector2.One * .5f;
            bg.Top = -47;

            var frontBg = this.AddControl(new BackgroundControl("textures\\screens\\menu_front"));
            frontBg.Width = 800; frontBg.Height = 480;
            frontBg.Scale = Vector2.One * .5f;

            loadGame = this.AddControl(new LoadGameControl());
            loadGame.Left = 55;
            loadGame.Top = 80;

            loadGame.Backbutton.Collision.OnRelease += new SetBoolCollisionZone2D(Backbutton_OnRelease);
            loadGame.Loadbutton.Collision.OnRelease += new SetBoolCollisionZone2D(LoadButton_OnRelease);
        }

        /// <summary>
        /// returning takes precedence: while it is set, only the main menu opens, even if a
        /// gameplay entry was built.
        /// </summary>
        private void OnEndReset()
        {
            if (gameplay != null && !returning)
            {
                if (gameplay.NeedsLoading)
                {
                    LoadingScreen load = new LoadingScreen();
                    Core.Instance.ControlManager.AddControl(load);
                    load.Load(gameplay);
                }
                else
                {
                    // Creates the screen by reflection, so ScreenType needs a public parameterless
                    // constructor.
                    IControl control = (IControl)Activator.CreateInstance(gameplay.ScreenType);
                    Core.Instance.ControlManager.AddControl(control);
                }
            }

            if (returning)
            {
                Core.Instance.ControlManager.AddControl(new MainMenuScreen());
            }
        }


        private void Backbutton_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
            {
                returning = true;
                Core.Instance.ControlManager.RemoveControl(this);
                OnEndReset();
            }
        }

        private void LoadButton_OnRelease(UICollisionZone2D zone, bool inside)
        {
            // Without a selected save, the press does nothing.
            if (inside && loadGame.SceneStatesListBox.SelectedItem != null)
            {
                gameplay = new MenuEntry("GamePlay", "", typeof(GamePlayScreen), true);
                OnEndReset();
                Core.Instance.ControlManager.RemoveControl(this);
            }
        }


        public override void Update()
        {
            base.Update();

            // The gamepad Back button acts like the on-screen back button.
            if (Core.Instance.InputManager.IsButtonPress(Buttons.Back))
            {
                Core.Instance.ControlManager.RemoveControl(this);
                returning = true;
                OnEndReset();
            }
        }

    }
}
