/*
 * Quest log screen: a list of the player's quests, a list of the selected quest's actions, a
 * title, a description, and one button that activates or deactivates the selected quest.
 * LoadContent builds the controls and wires quest selection to SelectedQuest and the button to
 * ActiveQuest. UpdateQuests rebuilds both lists from Player.Current.Quests and selects the active
 * quest. Row colours show state: yellow for active, light blue for inactive, light green for
 * concluded.
 */
using System.Linq;
using Nucleus.UI;
using Nucleus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.UI.Controls;
using Futuron.UI.Gameplay;
using Futuron.Quest;

namespace Futuron
{
    public class QuestsScreenControl : UIControl
    {
        #region Fields
        private Nucleus.UI.Controls.ListBoxControl questList;
        private Nucleus.UI.Controls.ListBoxControl actionList;
        private TextControl descriptionTextControl;
        private LabelControl titleTextControl;
        private ButtonControl activeButton;
        private bool oldVisible;
        private LanguageDatabase texts;
        #endregion

        #region Ctor
        public QuestsScreenControl()
        {
            oldVisible = Visible;
            texts = Nucleus.Core.Instance.LanguageManager.GetDatabase("questsui");
        }
        #endregion

        #region Properties
        public Texture2D Background { get; set; }
        #endregion

        #region Methods
        public override void LoadContent()
        {
            Enabled = false;

            RealSize = new Vector2(400, 240);
            CurrentSize = new Vector2(400, 240);
            Left = 0;
            Top = 0;

            questList = AddControl<ListBoxControl>("QuestList", new ListBoxControl());
            questList.Width = 112;
            questList.Height = 160;
            questList.Top = 54;
            questList.Left = 29;
            actionList = AddControl<ListBoxControl>("ActionList", new ListBoxControl());
            actionList.Width = 183;
            actionList.Height = 56;
            actionList.Top =139;
            actionList.Left = 169;

            Background = Core.Instance.ContentManager.Load<Texture2D>("textures\\ui\\division_background");

            base.LoadContent();

            titleTextControl = AddControl<LabelControl>("TitleTextControl", new LabelControl());
            titleTextControl.Width = 140;
            // The title position is multiplied by UIControl.GlobalScale, while the lists and the
            // description use unscaled numbers; with a scale of 2 the title sits at (320, 104).
            titleTextControl.Left = 160 * UIControl.GlobalScale.X;
            titleTextControl.Top = 52 * UIControl.GlobalScale.Y;
            titleTextControl.Color = "#FFFFFF".ToColor();
            titleTextControl.IsFixedWidth = true;

            descriptionTextControl = AddControl<TextControl>("DescriptionTextControl", new TextControl());
            descriptionTextControl.IsMultiline = true;
            descriptionTextControl.Width = 220;
            // The wrap width is 170 multiplied by both the global UI scale and the 2D resolution
            // factor, so at scale 1 and factor 1 it is 170 inside a control 220 wide.
            descriptionTextControl.Label.Width = 170 * UIControl.GlobalScale.X * Nucleus.Core.Instance.RenderManager2D.CustomResolutionFactor.X; ;
            descriptionTextControl.Height = 40;
            descriptionTextControl.Left = 160;
            descriptionTextControl.Top = 78;
            descriptionTextControl.IsFixedWidth = true;

            // Picking a quest row fills the action list, the title and the description through
            // SelectedQuest.
            questList.Select.Add(SelectedQuest);

            // UpdateQuests and SelectedQuest replace the "Active" text with Enable or Disable.
            activeButton = AddControl(GetNewButton("Active", 0, 0));
            activeButton.Right = 25;
            activeButton.Top = 47;
            activeButton.OnRelease.Add(ActiveQuest);
        }

        /// <summary>
        /// Toggles the selected quest. An inactive, unconcluded quest is activated, turned yellow
        /// and started through QuestBankManager. Any other quest, concluded ones included, is set
        /// inactive and turned light blue. The map markers are refreshed in both cases, and nothing
        /// happens when no row is selected.
        /// </summary>
        public void ActiveQuest(Nucleus.UI.Controls.ButtonControl button)
        {
            if (questList.SelectedItem != null)
            {
                // UpdateQuests stores the IQuest object as each row's Value.
                Futuron.Quest.IQuest quest = questList.SelectedItem.Value as Futuron.Quest.IQuest;
                // The Tag keeps the quest's active state from before this toggle.
                activeButton.Tag = quest.IsActive;
                if (!quest.Conclued && !quest.IsActive)
                {
                    questList.SelectedItem.Label.Color = Color.Yellow;
                    quest.IsActive = true;
                    Futuron.Quest.QuestBankManager.StartQuest(quest);

                    activeButton.Text = "Disable";
                }
                else
                {
                    activeButton.Text = "Enable";
                    questList.SelectedItem.Label.Color = Color.LightBlue;
                    quest.IsActive = false;
                }
                Futuron.Quest.QuestManager.UpdateQuestsPointInMap(true);
            }
        }

        /// <summary>
        /// Every row is the given width by 18.
        /// </summary>
        public ListBoxItem GetBoxItem(string text, object value, int width)
        {
            // Value carries the quest or action object, which the selection handlers cast back.
            return new ListBoxItem(width, 18)
                                {
                                    ButtonTextureNamePress = "textures\\ui\\quest_select",
                                    Value = value,
                                    ButtonTextureName = null,
                                    Text = text,
                                };
        }

        /// <summary>
        /// Rebuilds the screen from scratch: it clears both lists and texts, adds one row per
        /// quest, then selects the active quest and fills in its details.
        /// </summary>
        public void UpdateQuests()
        {
            questList.Clear();
            actionList.Clear();

            titleTextControl.Text = string.Empty;
            descriptionTextControl.Text = string.Empty;

            ListBoxItem selectedQuest = null;

            // Quests are read by position with ElementAt, which walks the collection from the
            // start on each call.
            for (int i = 0; i < Player.Current.Quests.Count; i++)
            {
                var quest = Player.Current.Quests.ElementAt(i).Value;
                ListBoxItem newItem = null;

                // Quest names are wrapped to the list width plus 30, while action names use the
                // exact width. The font's type decides which BreakText overload is used.
                if (questList.Font is SpriteFont) 
                     newItem = questList.AddItem(GetBoxItem(quest.QuestName.BreakText((int)(questList.Width + 30), (SpriteFont)questList.Font), quest, (int)questList.Width));
                else
                    newItem = questList.AddItem(GetBoxItem(quest.QuestName.BreakText((int)(questList.Width + 30), (NucleusFont)questList.Font), quest, (int)questList.Width));
                
                // The active quest's row is the one selected.
                if (quest.IsActive)
                {
                    // If several quests are active, the last one in the collection ends up
                    // selected.
                    selectedQuest = newItem;
                    newItem.Label.Color = Color.Yellow;
                }
                else
                {
                    newItem.Label.Color = Color.LightBlue;
                }
                // This check comes after the active test, so a concluded quest is green whatever
                // its active state.
                if (quest.Conclued)
                {
                    newItem.Label.Color = Color.LightGreen;
                }

                // Set once per quest, so after the loop it reflects the last quest; SelectedQuest
                // overwrites it when a row gets selected.
                activeButton.Text = !quest.IsActive ? "Enable" : "Disable";
            }

            questList.SelectedItem = selectedQuest;

            if (selectedQuest != null)
            {
                SelectedQuest(selectedQuest);
            }

            // This runs after SelectedQuest, so when an active quest exists the button is shown
            // even if SelectedQuest hid it for a concluded quest; with no active quest it is
            // hidden.
            activeButton.Visible = !(selectedQuest == null);
        }

        /// <summary>
        /// Shows one quest's details. It rebuilds the action list with concluded actions in green,
        /// sets the title and description, marks the row selected and sets the button to match the
        /// quest's state.
        /// </summary>
        public void SelectedQuest(ListBoxItem item)
        {
            // A direct cast, so a row whose Value is not an IQuest throws InvalidCastException.
            Futuron.Quest.IQuest quest = (Futuron.Quest.IQuest)item.Value;

            actionList.Clear();
            for (int i = 0; i < quest.Actions.Count; i++)
            {
                var action = quest.Actions.ElementAt(i).Value;
                ListBoxItem newItem = null;

                if (actionList.Font is SpriteFont) newItem = actionList.AddItem(GetBoxItem(action.ActionName.BreakText((int)actionList.Width, (SpriteFont)actionList.Font), action, (int)actionList.Width));
                else newItem = actionList.AddItem(GetBoxItem(action.ActionName.BreakText((int)actionList.Width, (NucleusFont)actionList.Font), action, (int)actionList.Width));

                if (action.Conclued)
                {
                    newItem.Label.Color = Color.LightGreen;
                }
            }

            titleTextControl.Text = quest.QuestName;
            descriptionTextControl.Text = quest.Description;
            item.Selected = true;
            // The button is hidden for a concluded quest, so it cannot be toggled from this
            // screen.
            activeButton.Visible = !quest.Conclued;
            activeButton.Text = !quest.IsActive ? "Enable" : "Disable";
        }

        /// <summary>
        /// Builds a 100 by 50 button at half scale, with the item-use textures and a centred white
        /// label at the given position.
        /// </summary>
        private ButtonControl GetNewButton(string text, float left, float top)
        {
            ButtonControl button = new ButtonControl(100, 50);
            button.Scale = Vector2.One * 0.5f;
            button.ButtonTextureName = "textures\\ui\\button_use_item";
            button.ButtonTextureNamePress = "textures\\ui\\button_use_item_hover";
            button.Text = text;
            button.Left = left;
            button.Top = top;
            button.CentralizeLabel();
            button.Label.Color = Color.White;

            return button;
        }
        #endregion
    }
}
