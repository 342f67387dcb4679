/*
 * Implements the in-game menu, a hidden overlay with six tab buttons that each show one
 * sub-screen. LoadContent must run before anything else, since it builds the buttons and screens
 * that DisableAll and the tab handlers use. While a scene is loaded, Back or Escape opens the
 * menu. A second press asks for confirmation and then returns to the main menu. While the menu is
 * visible, the current scene is disabled and only the menu's children are updated. The static
 * Current points at the most recently constructed menu.
 */
using System.Collections.Generic;
using Nucleus;
using Nucleus.UI;
using Microsoft.Xna.Framework;
using Nucleus.UI.Controls;
using Futuron.Attribute;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;
using Microsoft.Xna.Framework.Input;
using Solbetro;

namespace Futuron
{
    public class MenuControl : UIControl
    {
        AttributesScreenControl attributesScreen;
        QuestsScreenControl questScreen;
        ItemsScreenControl itemsScreen;
        EquipItemsScreenControl equipItemsScreen;
        MapScreenControl mapScreen;
        OptionsScreenControl optionsScreen;

        List<ButtonControl> buttons = new List<ButtonControl>();

        ButtonControl attrBot;
        ButtonControl equipBot;
        ButtonControl itemBot;
        ButtonControl questBot;
        ButtonControl mapBot;
        ButtonControl optBot;
        BackgroundControl background;

        public LoadGameScreenControl LoadGameScreen { get; set; }
        public OptionsScreenControl OptionsScreen { get { return optionsScreen; } set { optionsScreen = value; } }

        public static MenuControl Current;

        public MenuControl()
            : base()
        {
            this.ID = "Menu";
            MenuControl.Current = this;
            base.Visible = false;
            base.OnVisibleChanged += MenuControl_OnVisibleChanged;
        }

        void MenuControl_OnVisibleChanged(bool value)
        {
            // Ads are hidden on every visibility change. Hiding the menu closes every tab, and
            // showing it opens the options tab.
            Core.Instance.AdManager.HideAds();
            if (!value)
            {
                DisableAll();
                return;
            }
            OptionsClick(null);
        }

        /// <summary>
        /// Hides and disables every sub-screen, including the load-game screen, and clears the
        /// selection on each tab button. Each tab handler calls it first so that exactly one screen
        /// stays open.
        /// </summary>
        public void DisableAll()
        {
            attributesScreen.Enabled = false;
            attributesScreen.Visible = false;
            attrBot.Selected = false;
            questScreen.Enabled = false;
            questScreen.Visible = false;
            questBot.Selected = false;
            itemsScreen.Enabled = false;
            itemsScreen.Visible = false;
            itemBot.Selected = false;
            equipItemsScreen.Enabled = false;
            equipItemsScreen.Visible = false;
            equipBot.Selected = false;
            mapScreen.Enabled = false;
            mapScreen.Visible = false;
            mapBot.Selected = false;
            optionsScreen.Enabled = false;
            optionsScreen.Visible = false;
            optBot.Selected = false;

            LoadGameScreen.Enabled = false;
            LoadGameScreen.Visible = false;
        }

        protected void AttributesClick(UICollisionZone2D zone)
        {
            DisableAll();
            attributesScreen.Enabled = true;
            attributesScreen.Visible = true;
            attrBot.Selected = true;
            // The attributes and quests tabs use their own screen's background. The other tabs
            // restore the default background saved in LoadContent.
            this.background.BackgroundTexture = this.attributesScreen.Background;
        }

        protected void EquipClick(UICollisionZone2D zone)
        {
            DisableAll();
            equipItemsScreen.Enabled = true;
            equipItemsScreen.Visible = true;
            equipBot.Selected = true;
            // Item lists are refreshed each time the tab opens.
            this.equipItemsScreen.UpdateItems();
            this.background.BackgroundTexture = this.Background;
        }

        protected void ItemsClick(UICollisionZone2D zone)
        {
            DisableAll();
            itemsScreen.Enabled = true;
            itemsScreen.Visible = true;
            itemBot.Selected = true;
            this.itemsScreen.UpdateItems();
            this.background.BackgroundTexture = this.Background;
        }

        protected void MapClick(UICollisionZone2D zone)
        {
            DisableAll();
            mapScreen.Enabled = true;
            mapScreen.Visible = true;
            mapBot.Selected = true;
            this.background.BackgroundTexture = this.Background;
        }

        protected void OptionsClick(UICollisionZone2D zone)
        {
            DisableAll();
            optionsScreen.Enabled = true;
            optionsScreen.Visible = true;
            optBot.Selected = true;
            this.background.BackgroundTexture = this.Background;
        }

        protected void QuestsClick(UICollisionZone2D zone)
        {
            DisableAll();
            questScreen.Enabled = true;
            questScreen.Visible = true;
            questBot.Selected = true;
            this.background.BackgroundTexture = this.questScreen.Background;
            questScreen.UpdateQuests();
        }

        public override void LoadContent()
        {
            base.LoadContent();
            this.Scale = Vector2.One * 0.3f;
            attrBot = new ButtonControl() { ID = "AttrBot", ButtonTextureName = "textures\\ui\\menu\\button_att", ButtonTextureNamePress = "textures\\ui\\menu\\button_att_press", KeepSelected = true };
            attrBot.Collision.OnPress += AttributesClick;
            buttons.Add(attrBot);
            equipBot = new ButtonControl() { ID = "EquipBot", ButtonTextureName = "textures\\ui\\menu\\button_eqp", ButtonTextureNamePress = "textures\\ui\\menu\\button_eqp_press", KeepSelected = true };
            equipBot.Collision.OnPress += EquipClick;
            buttons.Add(equipBot);
            questBot = new ButtonControl() { ID = "QuestBot", ButtonTextureName = "textures\\ui\\menu\\button_quest", ButtonTextureNamePress = "textures\\ui\\menu\\button_quest_press", KeepSelected = true };
            questBot.Collision.OnPress += QuestsClick;
            buttons.Add(questBot);
            itemBot = new ButtonControl() { ID = "ItemBot", ButtonTextureName = "textures\\ui\\menu\\button_items", ButtonTextureNamePress = "textures\\ui\\menu\\button_items_press", KeepSelected = true };
            itemBot.Collision.OnPress += ItemsClick;
            buttons.Add(itemBot);
            mapBot = new ButtonControl() { ID = "MapBot", ButtonTextureName = "textures\\ui\\menu\\button_map", ButtonTextureNamePress = "textures\\ui\\menu\\button_map_press", KeepSelected = true };
            mapBot.Collision.OnPress += MapClick;
            buttons.Add(mapBot);
            optBot = new ButtonControl() { ID = "OptBot", ButtonTextureName = "textures\\ui\\menu\\button_options", ButtonTextureNamePress = "textures\\ui\\menu\\button_options_press", KeepSelected = true };
            optBot.Collision.OnPress += OptionsClick;
            buttons.Add(optBot);

            // The background is drawn from a 2048x1229 texture at 400x240.
            base.AddControl<BackgroundControl>("Background", new BackgroundControl("textures\\ui\\background") { RealSize = new Vector2(2048, 1229), CurrentSize = new Vector2(400, 240) });

            // Buttons are laid out in list order, 60 units apart from a left of 35. This gives
            // attributes at 35, equipment at 95, quests at 155, items at 215, map at 275 and
            // options at 335, each shown at 40x49 from a 223x247 texture.
            for (int i = 0; i < buttons.Count; i++)
            {
                ButtonControl sel = buttons[i];
                sel.Scale = this.Scale;
                sel.RealSize = new Vector2(223, 247);
                sel.CurrentSize = new Vector2(40, 49);
                sel.Left = 60 * i + 35;
                sel.Top = 5;
                base.AddControl<ButtonControl>(sel.ID, sel);
            }

            attributesScreen = base.AddControl<AttributesScreenControl>("AttributesScreen", new AttributesScreenControl());
            questScreen = base.AddControl<QuestsScreenControl>("QuestScreen", new QuestsScreenControl());
            itemsScreen = base.AddControl<ItemsScreenControl>("ItemsScreen", new ItemsScreenControl());
            equipItemsScreen = base.AddControl<EquipItemsScreenControl>("EquipItemsScreen", new EquipItemsScreenControl());
            mapScreen = base.AddControl<MapScreenControl>("MapScreen", new MapScreenControl());
            this.optionsScreen = base.AddControl<OptionsScreenControl>("OptionsScreen", new OptionsScreenControl());
            this.LoadGameScreen = base.AddControl<LoadGameScreenControl>("LoadGameScreen", new LoadGameScreenControl());
            background = base.GetControl<BackgroundControl>("Background");
            // Saves the background's original texture as the default that tabs return to.
            this.Background = background.BackgroundTexture;
            // Options is the tab shown first.
            OptionsClick(optBot.Collision);
        }

        public Texture2D Background
        { get; set; }

        public void ShowMessage(string text)
        {
            
        }

        public override void Update()
        {
            if (SceneBase.Current != null)
            {
                // Children are updated only while the menu is visible.
                if (base.Visible)
                {
                    base.Update();
                }
                if (SceneBase.Current != null)
                {
                    // The scene stops updating while the menu is shown and resumes when it is
                    // hidden. SceneBase.Current is checked again before each use.
                    SceneBase.Current.Enabled = !base.Visible;
                }
                if (SceneBase.Current != null && SceneBase.Current.Loaded)
                {
                    // The else-if means a single press either opens the menu or asks for
                    // confirmation, never both. The confirmation box blocks until it is answered,
                    // and only OK returns to the main menu.
                    if (Core.Instance.InputManager.IsBackOrEscapePress() && !Visible)
                    {
                        this.background.BackgroundTexture = this.Background;
                        base.Visible = !base.Visible;
                    }
                    else if (Core.Instance.InputManager.IsBackOrEscapePress() && Visible)
                    {
                        if (System.Windows.MessageBox.Show("Are you sure?", "CONFIRM BACK TO MAIN MENU", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
                        {
                            OnEndReset();
                        }
                    }
                }
            }
        }

        bool returning;

        /// <summary>
        /// The returning flag makes this run only once. It adds the main menu screen, disposes this
        /// menu and its children, ends the current game, and then removes the menu from the control
        /// manager.
        /// </summary>
        void OnEndReset()
        {
            if (!returning)
            {
                Core.Instance.ControlManager.AddControl<MainMenuScreen>(new MainMenuScreen());
                Dispose();
                SceneBase.Current.EndGame();
                returning = true;
                Core.Instance.ControlManager.RemoveControl(this);
            }
        }

        public override void Dispose()
        {
            // After the base disposal, each child control is disposed and the child collection is
            // emptied.
            base.Dispose();
            foreach (var sel in Controls)
            {
                sel.Value.Dispose();
            }
            Controls.Clear();
        }
    }
}
