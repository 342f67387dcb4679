/*
 * Shows a small panel for picking a stored game state: a background, a prompt, a list box of
 * saves, and Load and Back buttons. The constructor lays out the controls, copies Player.Save into
 * Save and then calls Refresh. Refresh fills the list with one row per entry of Save.Saves, and
 * each row carries its PlayerSaveData as the item value. Releasing Load copies the selected value
 * into Player.Save.CurrentSave; Back gets no handler in this class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.Rendering;
using Nucleus.UI;
using Nucleus.UI.Controls;
using System;
using System.Linq;

namespace Futuron
{
    public class LoadGameControl : UIControl
    {
        public SaveData Save;

        private ListBoxControl sceneStatesListBox;
        public ListBoxControl SceneStatesListBox
        {
            get { return sceneStatesListBox; }
            set { sceneStatesListBox = value; }
        }

        public LoadGameControl()
        {
            this.Width = 400;
            this.Height = 130;
            var bg = this.AddControl<BackgroundControl>(new BackgroundControl(string.Concat("textures", "\\", "UI", "\\", "itemsbox")));

            bg.Left = 0;
            bg.Top = 0;
            bg.Width = 300;
            bg.Height = 100;

            LabelControl labelStateCurrent = AddControl<LabelControl>(new LabelControl());
            labelStateCurrent.IsMultiline = false;

            labelStateCurrent.Top = -30;
            labelStateCurrent.Width = 300f;
            labelStateCurrent.Height = 30;
            labelStateCurrent.Left = 0;
            labelStateCurrent.Text = "Select the state bellow and click load button";

            sceneStatesListBox = AddControl<ListBoxControl>(new ListBoxControl());

            sceneStatesListBox.Left = 9;
            sceneStatesListBox.Top = 15;
            sceneStatesListBox.Width = 285;
            sceneStatesListBox.Height = 80;

            // Both buttons start at Top 15 + 80 + 20 = 115, twenty units below the list box's
            // bottom edge, and then Right and Bottom are set.
            Loadbutton = AddControl<ButtonControl>(GetNewButton("Load", 160, sceneStatesListBox.Top + sceneStatesListBox.Height + 20));
            Loadbutton.Right = 150;
            Loadbutton.Bottom = 0;
            Loadbutton.Collision.OnRelease += LoadButton_OnRelease;


            Backbutton = AddControl<ButtonControl>(GetNewButton("Back", 75, sceneStatesListBox.Top + sceneStatesListBox.Height + 20));
            Backbutton.Right = 100;
            Backbutton.Bottom = 0;



            // This must come before Refresh, which reads Save.Saves and would throw on a null
            // Save.
            Save = Player.Save;

            Refresh();
        }

        public void Refresh()
        {
            // With no Saves list, the rows stay as they were, so an earlier fill is still shown.
            if (Save.Saves != null)
            {
                // The list is cleared before refilling, so calling Refresh again does not
                // duplicate rows, and the row chosen before is no longer selected.
                sceneStatesListBox.Clear();
                sceneStatesListBox.SelectedItem = null;

                for (int i = 0; i < Save.Saves.Count; i++)
                {
                    PlayerSaveData data = Save.Saves[i];
                    // Rows are numbered downward: with three saves, index 0 reads "03 - " plus its
                    // DateTime and index 2 reads "01 - ", and the "00" format pads numbers below
                    // 10. The PlayerSaveData goes in Value so the load handler can cast it back.
                    sceneStatesListBox.AddItem(new ListBoxItem(){ Text = (Save.Saves.Count - i).ToString("00") + " - " + data.DateTime, Value = data});
                }
            }
        }

        public ButtonControl Backbutton { get; set; }
        public ButtonControl Loadbutton { get; set; }

        #region Button Events

        private void LoadButton_OnRelease(UICollisionZone2D zone, bool inside)
        {
            // With nothing selected, the release does nothing; otherwise the row's Value, which
            // Refresh fills with a PlayerSaveData, is cast back and becomes the current save.
            if (sceneStatesListBox.SelectedItem != null)
            {
                Player.Save.CurrentSave = (PlayerSaveData)sceneStatesListBox.SelectedItem.Value;
            }
        }

        #endregion

        public override void Update()
        {
            base.Update();
        }

        private ButtonControl GetNewButton(string text, float left, float top)
        {
            ButtonControl button1 = new ButtonControl(100, 54);
            button1.Scale = Vector2.One * 0.5f;
            button1.ButtonTextureName = "textures/UI/button_use_item";
            button1.ButtonTextureNamePress = "textures/UI/button_use_item_hover";
            button1.Text = text;
            button1.Left = left;
            button1.Top = top;
            // Centres the label using the button's unscaled size times the global UI scale: with
            // Height 54, GlobalScale.Y of 1 and a label 20 high, Top = 27 - 10 = 17; Left follows
            // the same rule with Width 100.
            button1.Label.Top = ((button1.Height / 2f) * UIControl.GlobalScale.Y) - (button1.Label.Height / 2f);
            button1.Label.Left = (button1.Width / 2f) * UIControl.GlobalScale.X - (button1.Label.Width / 2f);
            button1.Label.Color = Color.White;


            return button1;
        }
    }
}
