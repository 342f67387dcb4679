/*
 * Wraps a LoadGameControl as a menu sub-screen that starts disabled and sits at (55, 80). Its Load
 * button puts the selected save into Player.Save, loads it and hides the parent menu. Its Back
 * button re-shows the parent menu's options screen and hides this one. Both handlers cast
 * ParentControl to MenuControl.
 */
using Microsoft.Xna.Framework;
using Nucleus;
using Input = Nucleus.InputManager;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.UI;
using Nucleus.UI.Controls;
using Nucleus.Rendering;

namespace Futuron
{
    /// <summary>
    /// Load game screen
    /// </summary>
    public class LoadGameScreenControl : UIControl
    {
        private LoadGameControl loadGame;

        public LoadGameControl LoadGame
        {
            get { return loadGame; }
            set { loadGame = value; }
        }
 

        private bool flagRefresh;

        /// <summary>
        /// Construct the load game screen
        /// </summary>
        public LoadGameScreenControl()
        {
            Enabled = false;
          loadGame = AddControl<LoadGameControl>(new LoadGameControl());

            loadGame.Left = 55;
            loadGame.Top =80;

            // The parent menu is hidden only when a selected save is loaded.
            loadGame.Loadbutton.OnRelease.Add((button) =>
            {
                var m = (base.ParentControl as MenuControl);
                if (loadGame.SceneStatesListBox.SelectedItem != null)
                {
                    m.Visible = false;
                    // The selected item's Value must be a PlayerSaveData, or this cast throws.
                    Player.Save.CurrentSave = (PlayerSaveData)loadGame.SceneStatesListBox.SelectedItem.Value;
                    Player.Save.LoadSave();
                }
                

            });



            loadGame.Backbutton.OnRelease.Add(OnBackRelease);
            

          
        }

        private void OnBackRelease(ButtonControl button)
        {
            var m = (base.ParentControl as MenuControl);
            // Shows and enables the options screen before this one is hidden and disabled, handing
            // control back to the menu.
            m.OptionsScreen.Enabled = m.OptionsScreen.Visible = true;
            Visible = Enabled = false;
        }
    }
}
