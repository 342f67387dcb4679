/*
 * Builds and runs an equipment screen with four slot buttons (one per item category), a row of
 * category tabs, a horizontal strip of the player's equipment items for the selected tab, and two
 * label columns. The left column shows current attributes and the right column shows the change a
 * selected item would make. LoadContent must run first, since it creates the strip, slots and
 * labels that UpdateItems and UpdateInformations write into. Releasing a tab rebuilds the strip; a
 * click selects an item, a double tap equips it and copies its icon into the matching slot, and a
 * double tap on a slot removes that category's item. Every action ends in UpdateInformations,
 * which reads the current player's attributes again.
 */
using Futuron.Attribute;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Futuron;
using Nucleus;
using Nucleus.UI;
using Nucleus.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Solbetro
{
	public class EquipItemsScreenControl : UIControl
	{
		/// <summary>
		/// Item buttons now in the strip, rebuilt by UpdateItems; ButtonClick walks this list to
		/// clear every other selection so only one item button shows as selected.
		/// </summary>
		private List<ButtonControl> buttons = new List<ButtonControl>();
		private ScrollContainerControl contentItems;
		/// <summary>
		/// Strip button last clicked; its Tag is the IItem compared in UpdateInformations, or null
		/// for an empty slot button. It is reset to null on a tab change and on slot removal so the
		/// comparison column blanks.
		/// </summary>
		private ButtonControl selectedButton;
		/// <summary>
		/// Left-hand labels show the character's current attribute totals; each Tag holds a
		/// localized format string filled in by UpdateInformations.
		/// </summary>
		private LabelControl atqLab;
		private LabelControl atqMagLab;
		private LabelControl precLab;
		private LabelControl defLab;
		private LabelControl defPsqLab;
		private LabelControl dodLab;
		private LabelControl critLab;
		private LabelControl velLab;
		/// <summary>
		/// Right-hand labels show the signed difference between the selected strip item and the
		/// item equipped in the selected tab's slot.
		/// </summary>
		private LabelControl atqSelLab;
		private LabelControl atqMagSelLab;
		private LabelControl precSelLab;
		private LabelControl defSelLab;
		private LabelControl defPsqSelLab;
		private LabelControl dodSelLab;
		private LabelControl critSelLab;
		private LabelControl velSelLab;

		public EquipItemsScreenControl()
		{
			SelectableButtons = new Dictionary<AttrItemTypeEnum, ButtonControl>();
			Tabs = new List<ButtonControl>();
			// Created disabled; nothing in this class sets Enabled back to true.
			this.Enabled = false;
		}

		public Texture2D Background { get; set; }
		/// <summary>
		/// Maps each item category to its slot button; it is filled once in LoadContent and indexed
		/// by the selected tab's Tag when a double-tapped item's icon is copied into its slot.
		/// </summary>
		public Dictionary<AttrItemTypeEnum, ButtonControl> SelectableButtons { get; set; }
		public ButtonControl AttqBotDrag { get; set; }
		public ButtonControl DefBotDrag { get; set; }
		public ButtonControl SpecBotDrag { get; set; }
		public ButtonControl QuestBotDrag { get; set; }
		/// <summary>
		/// Category tabs in creation order; TabSelect keeps exactly one of them Selected.
		/// </summary>
		public List<ButtonControl> Tabs { get; set; }

		public ButtonControl SelectedTab
		{
			get
			{
				// SingleOrDefault returns null when no tab is selected and throws if more than one
				// is, so the one-selected rule kept by LoadContent and TabSelect matters here.
				return Tabs.SingleOrDefault(t => t.Selected);
			}
		}

		/// <summary>
		/// Creates a 38 by 38 item button at the given position with an "Icon" child image. A
		/// non-empty text adds a white caption below the button, and a null texture name gives a
		/// button with no item picture.
		/// </summary>
		private ButtonControl GetItemButton(string text, string texturename, float left, float top)
		{
			var icon = new ButtonControl(38f, 38f);
			icon.ButtonTextureName = "textures\\ui\\item_icon";
			icon.ButtonTextureNamePress = "textures\\ui\\item_icon_hover";
			icon.Left = left;
			icon.Top = top;

			if (!string.IsNullOrEmpty(text))
			{
				icon.Text = text;
				// The caption sits below the button, at its height plus 15 units scaled by the
				// global horizontal scale.
				icon.Label.Top = icon.Height + (15 * UIControl.GlobalScale.X);
				icon.Label.Font = Core.Instance.ContentManager.Load<NucleusFont>("fonts/nFont12");
				icon.Label.Color = Color.White;
				// Centers the caption under the button and shifts it right by 10 scaled units;
				// with width 38 and a caption 30 wide this is 19 - 15 + 10 × scale X.
				icon.Label.Left = (icon.Width / 2) - (icon.Label.Width / 2) + (10 * UIControl.GlobalScale.X);
			}

			var image = icon.AddControl<BackgroundControl>("Icon", new BackgroundControl());
			FormatIcon(texturename, image);
			return icon;
		}

		/// <summary>
		/// Places the image inside its button at 6.5, 6.5 with a 26 by 26 size and sets its
		/// texture. It also makes the image visible again, which undoes the hiding done when a slot
		/// is double-tapped.
		/// </summary>
		private static void FormatIcon(string texturename, BackgroundControl icon)
		{
			icon.Top = 6.5f;
			icon.Left = 6.5f;
			icon.Width = 26f;
			icon.Height = 26f;
			icon.TextureName = texturename;
			icon.Visible = true;
		}

		/// <summary>
		/// The background texture is assigned before base.LoadContent, then every child control is
		/// created. The strip, slots, tabs and labels must exist before UpdateItems or
		/// UpdateInformations run, since both use them without null checks.
		/// </summary>
		public override void LoadContent()
		{
			this.Background = Core.Instance.ContentManager.Load<Texture2D>("textures\\ui\\attributes_screen_withoutbackground");
			base.LoadContent();

			var backContenteItems = base.AddControl<BackgroundControl>("BackContentItems", new BackgroundControl("textures\\ui\\itemsbox"));
			backContenteItems.Width = 240;
			backContenteItems.Height = 68;
			backContenteItems.Left = 127;
			backContenteItems.Top = 84;

			// One-row, horizontally scrolling strip that UpdateItems clears and refills with item
			// buttons.
			this.contentItems = base.AddControl<ScrollContainerControl>("ContentItems", new ScrollContainerControl());
			contentItems.Width = 225;
			contentItems.Height = 58;
			contentItems.Left = 135;
			contentItems.Top = 95;
			contentItems.MaxRows = 1;
			contentItems.ScrollType = ScrollTypeEnum.Horizontal;

			// The captions and label formats below come from the "items" language database.
			var lang = Core.Instance.LanguageManager.GetDatabase("items");

			// Slot buttons carry their category in Tag; SelectableButtonsClick casts it back to
			// choose which equipped item to remove.
			this.AttqBotDrag = base.AddControl<ButtonControl>("AtqBotDrag", GetItemButton(lang.GetString("attack"), null, 35, 50));
			AttqBotDrag.Tag = AttrItemTypeEnum.Attack;

			this.DefBotDrag = base.AddControl<ButtonControl>("DefBotDrag", GetItemButton(lang.GetString("defense"), null, 75, 50));
			DefBotDrag.Tag = AttrItemTypeEnum.Defense;

			this.SpecBotDrag = base.AddControl<ButtonControl>("SpecBotDrag", GetItemButton(lang.GetString("special"), null, 35, 101));
			SpecBotDrag.Tag = AttrItemTypeEnum.Special;

			this.QuestBotDrag = base.AddControl<ButtonControl>("QuestBotDrag", GetItemButton(lang.GetString("quest"), null, 75, 101));
			QuestBotDrag.Tag = AttrItemTypeEnum.Quest;

			SelectableButtons.Add(AttrItemTypeEnum.Attack, AttqBotDrag);
			SelectableButtons.Add(AttrItemTypeEnum.Defense, DefBotDrag);
			SelectableButtons.Add(AttrItemTypeEnum.Special, SpecBotDrag);
			SelectableButtons.Add(AttrItemTypeEnum.Quest, QuestBotDrag);

			// Every slot gets the same click handler, which acts only on a double tap.
			for (int i = 0; i < SelectableButtons.Count; i++)
				SelectableButtons.Values.ElementAt(i).OnClick.Add(SelectableButtonsClick);

			var atqTab = base.AddControl<ButtonControl>("AtqTab", new ButtonControl(60, 36));
			atqTab.ButtonTextureName = @"textures\ui\button_middletab";
			atqTab.ButtonTextureNamePress = @"textures\ui\button_middletabhover";
			atqTab.Left = 125;
			// The attack tab starts selected so that SelectedTab is not null and UpdateItems has a
			// category to filter by.
			atqTab.Selected = true;
			atqTab.Top = 49;
			atqTab.Text = lang.GetString("attack");
			atqTab.Tag = AttrItemTypeEnum.Attack;
			atqTab.Label.Color = Color.White;
			atqTab.Label.Left = 16 * UIControl.GlobalScale.X;
			atqTab.Label.Top = 9 * UIControl.GlobalScale.Y;
			// Tabs react on release, while item buttons that hold an item react on click.
			atqTab.OnRelease.Add(TabSelect);
			Tabs.Add(atqTab);

			var defTab = base.AddControl<ButtonControl>("DefTab", new ButtonControl(60, 36));
			defTab.ButtonTextureName = @"textures\ui\button_middletab";
			defTab.ButtonTextureNamePress = @"textures\ui\button_middletabhover";
			// Each tab is placed right after the previous one; if Width stays 60, the four tabs
			// sit at 125, 185, 245 and 305.
			defTab.Left = atqTab.Left + atqTab.Width;
			defTab.Top = 49;
			defTab.Text = lang.GetString("defense");
			defTab.Tag = AttrItemTypeEnum.Defense;
			defTab.Label.Color = Color.White;
			defTab.Label.Left = 14 * UIControl.GlobalScale.X;
			defTab.Label.Top = 9 * UIControl.GlobalScale.Y;
			defTab.OnRelease.Add(TabSelect);
			Tabs.Add(defTab);

			var espTab = base.AddControl<ButtonControl>("EspTab", new ButtonControl(60, 36));
			espTab.ButtonTextureName = @"textures\ui\button_middletab";
			espTab.ButtonTextureNamePress = @"textures\ui\button_middletabhover";
			espTab.Left = defTab.Left + defTab.Width;
			espTab.Top = 49;
			espTab.Text = "Special";
			espTab.Tag = AttrItemTypeEnum.Special;
			espTab.Label.Color = Color.White;
			espTab.Label.Left = 14 * UIControl.GlobalScale.X;
			espTab.Label.Top = 9 * UIControl.GlobalScale.Y;
			espTab.OnRelease.Add(TabSelect);
			Tabs.Add(espTab);

			var questTab = base.AddControl<ButtonControl>("QuestTab", new ButtonControl(60, 36));
			questTab.ButtonTextureName = @"textures\ui\button_middletab";
			questTab.ButtonTextureNamePress = @"textures\ui\button_middletabhover";
			questTab.Left = espTab.Left + espTab.Width;
			questTab.Top = 49;
			questTab.Text = lang.GetString("quest");
			questTab.Tag = AttrItemTypeEnum.Quest;
			questTab.Label.Color = Color.White;
			questTab.Label.Left = 22 * UIControl.GlobalScale.X;
			questTab.Label.Top = 9 * UIControl.GlobalScale.Y;
			questTab.OnRelease.Add(TabSelect);
			Tabs.Add(questTab);

			this.atqLab = base.AddControl<LabelControl>("AtqLab", new LabelControl());
			atqLab.Top = 160 * UIControl.GlobalScale.Y;
			atqLab.Left = 31 * UIControl.GlobalScale.X;
			// The Tag keeps the localized caption plus a format with one decimal place, so a
			// number such as 12.34 is shown as 12.3.
			atqLab.Tag = lang.GetString("attack") + ": {0:0.0}";

			this.atqMagLab = base.AddControl<LabelControl>("AtqMagLab", new LabelControl());
			// Rows in a column stack below the label above with a 2 unit gap, so each Top depends
			// on the label above having been created first.
			atqMagLab.Top = atqLab.Top + atqLab.Height + 2;
			atqMagLab.Left = 31 * UIControl.GlobalScale.X;
			atqMagLab.Tag = lang.GetString("attmag") + ": {0:0.0}";

			this.precLab = base.AddControl<LabelControl>("PrecLab", new LabelControl());
			precLab.Top = atqMagLab.Top + atqMagLab.Height + 2;
			precLab.Left = 31 * UIControl.GlobalScale.X;
			precLab.Tag = lang.GetString("precision") + ": {0:0.0}";

			this.defLab = base.AddControl<LabelControl>("DefLab", new LabelControl());
			defLab.Top = 160 * UIControl.GlobalScale.Y;
			defLab.Left = 110 * UIControl.GlobalScale.Y;
			defLab.Tag = lang.GetString("defense") + ": {0:0.0}";

			this.defPsqLab = base.AddControl<LabelControl>("DefPsqLab", new LabelControl());
			defPsqLab.Top = defLab.Top + defLab.Height + 2;
			defPsqLab.Left = 110 * UIControl.GlobalScale.Y;
			defPsqLab.Tag = lang.GetString("defmag") + ": {0:0.0}";

			this.dodLab = base.AddControl<LabelControl>("DodLab", new LabelControl());
			dodLab.Top = defPsqLab.Top + defPsqLab.Height + 2;
			dodLab.Left = 110 * UIControl.GlobalScale.Y;
			dodLab.Tag = lang.GetString("dodge") + ": {0:0.0}";

			this.critLab = base.AddControl<LabelControl>("CritLab", new LabelControl());
			// The critical row drops 5 units under dodge, and velocity shares its row.
			critLab.Top = dodLab.Top + dodLab.Height + 5;
			critLab.Left = 31 * UIControl.GlobalScale.Y;
			critLab.Tag = lang.GetString("critical") + ": {0:0.0}";

			this.velLab = base.AddControl<LabelControl>("VelLab", new LabelControl());
			velLab.Top = critLab.Top;
			velLab.Left = 110 * UIControl.GlobalScale.Y;
			velLab.Tag = lang.GetString("velocity") + ": {0:0.0}";

			// Vertical divider between the current-attribute columns and the comparison columns.
			var divisao = base.AddControl<BackgroundControl>("Divisao", new BackgroundControl("textures\\ui\\central_division"));
			divisao.Width = 2;
			divisao.Height = 59;
			divisao.Left = 198;
			divisao.Top = 156;

			this.atqSelLab = base.AddControl<LabelControl>("AtqSelLab", new LabelControl());
			atqSelLab.Top = 160 * UIControl.GlobalScale.Y;
			atqSelLab.Left = 210 * UIControl.GlobalScale.X;
			atqSelLab.Tag = lang.GetString("attack") + ": {0:0.0}";

			this.atqMagSelLab = base.AddControl<LabelControl>("AtqMagSelLab", new LabelControl());
			atqMagSelLab.Top = atqSelLab.Top + atqSelLab.Height + 2;
			atqMagSelLab.Left = 210 * UIControl.GlobalScale.X;
			atqMagSelLab.Tag = lang.GetString("attmag") + ": {0:0.0}";

			this.precSelLab = base.AddControl<LabelControl>("PrecSelLab", new LabelControl());
			precSelLab.Top = atqMagSelLab.Top + atqMagSelLab.Height + 2;
			precSelLab.Left = 210 * UIControl.GlobalScale.X;
			precSelLab.Tag = lang.GetString("precision") + ": {0:0.0}";

			this.defSelLab = base.AddControl<LabelControl>("DefSelLab", new LabelControl());
			defSelLab.Top = 160 * UIControl.GlobalScale.Y;
			defSelLab.Left = 290 * UIControl.GlobalScale.Y;
			defSelLab.Tag = lang.GetString("defense") + ": {0:0.0}";

			this.defPsqSelLab = base.AddControl<LabelControl>("DefPsqSelLab", new LabelControl());
			defPsqSelLab.Top = defSelLab.Top + defSelLab.Height + 2;
			defPsqSelLab.Left = 290 * UIControl.GlobalScale.Y;
			defPsqSelLab.Tag = lang.GetString("defmag") + ": {0:0.0}";

			this.dodSelLab = base.AddControl<LabelControl>("DodSelLab", new LabelControl());
			dodSelLab.Top = defPsqSelLab.Top + defPsqSelLab.Height + 2;
			dodSelLab.Left = 290 * UIControl.GlobalScale.Y;
			dodSelLab.Tag = lang.GetString("dodge") + ": {0:0.0}";

			this.critSelLab = base.AddControl<LabelControl>("CritSelLab", new LabelControl());
			critSelLab.Top = dodSelLab.Top + dodSelLab.Height + 5;
			critSelLab.Left = 210 * UIControl.GlobalScale.Y;
			critSelLab.Tag = lang.GetString("critical") + ": {0:0.0}";

			this.velSelLab = base.AddControl<LabelControl>("VelSelLab", new LabelControl());
			velSelLab.Top = critSelLab.Top;
			velSelLab.Left = 290 * UIControl.GlobalScale.Y;
			velSelLab.Tag = lang.GetString("velocity") + ": {0:0.0}";
		}

		/// <summary>
		/// Runs on any click of a slot button but acts only when the input manager reports a
		/// double-tap gesture. It then hides the slot's icon, drops the strip selection, removes
		/// that category's equipped item from the current character and refreshes the labels.
		/// </summary>
		private void SelectableButtonsClick(ButtonControl button)
		{
			if (Core.Instance.InputManager.Gestures.Any(g => g.GestureType == GestureType.DoubleTap))
			{
				var tag = (AttrItemTypeEnum)button.Tag;
				var icon = button.GetControl<BackgroundControl>("Icon");
				if (icon != null)
				{
					icon.Visible = false;
					// Clearing the selection makes UpdateInformations blank the comparison column,
					// since the equipped item it compared against has just been removed.
					this.selectedButton = null;
				}

				// The slot's Tag picks which EquipamentSettings entry is passed to RemoveItem; a
				// tag outside the four cases removes nothing but still refreshes.
				switch (tag)
				{
					case AttrItemTypeEnum.Attack:
						AttributeHelper.RemoveItem(Player.Current.Character, Player.Current.Character.EquipamentSettings.AttackEquip);
						break;
					case AttrItemTypeEnum.Defense:
						AttributeHelper.RemoveItem(Player.Current.Character, Player.Current.Character.EquipamentSettings.DefenseEquip);
						break;
					case AttrItemTypeEnum.Special:
						AttributeHelper.RemoveItem(Player.Current.Character, Player.Current.Character.EquipamentSettings.SpecialEquip);
						break;
					case AttrItemTypeEnum.Quest:
						AttributeHelper.RemoveItem(Player.Current.Character, Player.Current.Character.EquipamentSettings.QuestEquip);
						break;
				}

				this.UpdateInformations();
			}
		}

		/// <summary>
		/// Rebuilds the strip from the current character's equipment items in the selected tab's
		/// category. With no selected tab, or a tab without a Tag, it only refreshes the labels.
		/// </summary>
		public void UpdateItems()
		{
			if (this.SelectedTab != null && this.SelectedTab.Tag != null)
			{
				// Both the button list and the strip are cleared so that buttons from the previous
				// tab are not selected or deselected later.
				buttons.Clear();
				contentItems.Clear();
				var itemColletion = Player.Current.Character.Items;
				var tab = SelectedTab;
				// This is a deferred query, so Count and ElementAtOrDefault below each run the
				// filter again over the item collection.
				var items = itemColletion.Where(e => e.AttrItemType == (AttrItemTypeEnum)tab.Tag && e.ItemType == ItemTypeEnum.Equipament);
				// At least six slots are shown: 2 matching items give 2 item buttons and 4 empty
				// ones, while 8 matching items give 8 item buttons and no empty ones.
				for (int i = 0; i < Math.Max(6, items.Count()); i++)
				{
					// ElementAtOrDefault returns null past the end of the matches, which sends the
					// loop to the empty-slot branch.
					var item = items.ElementAtOrDefault(i);
					if (item != null)
					{
						var btt = contentItems.AddNewItem<ButtonControl>(GetItemButton(item.Name, item.TextureName, 0, 0));
						// The item is kept in Tag, and ButtonClick and UpdateInformations read it
						// back with an as-cast.
						btt.Tag = item;
						btt.OnClick.Add(ButtonClick);
						buttons.Add(btt);
					}
					else
					{
						var btt = contentItems.AddNewItem<ButtonControl>(GetItemButton(null, null, 0, 0));
						// Empty slot buttons have no Tag and use OnRelease. Clicking one selects
						// it, and since its Tag is not an IItem, the comparison column blanks.
						btt.OnRelease.Add(ButtonClick);
						buttons.Add(btt);
					}
				}
			}

			this.UpdateInformations();
		}

		/// <summary>
		/// Writes the eight current attribute totals into the left labels. It then either fills the
		/// right labels with item-minus-equipped differences for the selected strip item, or blanks
		/// them when nothing or an empty slot is selected.
		/// </summary>
		public void UpdateInformations()
		{
			atqLab.Text = String.Format((string)atqLab.Tag, Player.Current.Character.Attributes.Atq);
			atqMagLab.Text = String.Format((string)atqMagLab.Tag, Player.Current.Character.Attributes.AtqM);
			precLab.Text = String.Format((string)precLab.Tag, Player.Current.Character.Attributes.Prec);
			defLab.Text = String.Format((string)defLab.Tag, Player.Current.Character.Attributes.Def);
			defPsqLab.Text = String.Format((string)defPsqLab.Tag, Player.Current.Character.Attributes.DefM);
			dodLab.Text = String.Format((string)dodLab.Tag, Player.Current.Character.Attributes.Esq);
			critLab.Text = String.Format((string)critLab.Tag, Player.Current.Character.Attributes.Crit);
			velLab.Text = String.Format((string)velLab.Tag, Player.Current.Character.Attributes.Vel);

			if (selectedButton != null)
			{
				var item = selectedButton.Tag as IItem;
				if (item != null)
				{
					// Starts as a new Item with None types, so a tab tag outside the four cases
					// still has an object to compare against.
					IItem equip = new Item(ItemTypeEnum.None, AttrItemTypeEnum.None, ItemLvlEnum.None);
					// A selected button only exists after UpdateItems built the strip under a
					// selected tab, so SelectedTab is set when this runs.
					switch ((AttrItemTypeEnum)this.SelectedTab.Tag)
					{
						case AttrItemTypeEnum.Attack:
							equip = Player.Current.Character.EquipamentSettings.AttackEquip;
							break;
						case AttrItemTypeEnum.Defense:
							equip = Player.Current.Character.EquipamentSettings.DefenseEquip;
							break;
						case AttrItemTypeEnum.Special:
							equip = Player.Current.Character.EquipamentSettings.SpecialEquip;
							break;
						case AttrItemTypeEnum.Quest:
							equip = Player.Current.Character.EquipamentSettings.QuestEquip;
							break;
					}

					// Each stat shows the change equipping the item would make. With equipped
					// attack 10, an item attack of 7 shows -3 in orange red, 12 shows +2 in light
					// green, and an equal value shows 0 in the cyan color. The sign is added as
					// text, so the Tag's number format does not apply to these values.
					if (equip.Atq > item.Atq)
					{
						atqSelLab.Text = String.Format((string)atqSelLab.Tag, "-" + (equip.Atq - item.Atq));
						atqSelLab.Color = Color.OrangeRed;
					}
					else if (item.Atq > equip.Atq)
					{
						atqSelLab.Text = String.Format((string)atqSelLab.Tag, "+" + (item.Atq - equip.Atq));
						atqSelLab.Color = Color.LightGreen;
					}
					else
					{
						atqSelLab.Text = String.Format((string)atqSelLab.Tag, "0");
						atqSelLab.Color = "#0CE2EB".ToColor();
					}

					atqMagSelLab.Text = String.Format((string)atqMagSelLab.Tag, "+" + item.AtqM);

					// The same three-way comparison repeats for magic attack and each stat below.
					if (equip.AtqM > item.AtqM)
					{
						atqMagSelLab.Text = String.Format((string)atqMagSelLab.Tag, "-" + (equip.AtqM - item.AtqM));
						atqMagSelLab.Color = Color.OrangeRed;
					}
					else if (item.AtqM > equip.AtqM)
					{
						atqMagSelLab.Text = String.Format((string)atqMagSelLab.Tag, "+" + (item.AtqM - equip.AtqM));
						atqMagSelLab.Color = Color.LightGreen;
					}
					else
					{
						atqMagSelLab.Text = String.Format((string)atqMagSelLab.Tag, "0");
						atqMagSelLab.Color = "#0CE2EB".ToColor();
					}

					if (equip.Prec > item.Prec)
					{
						precSelLab.Text = String.Format((string)precSelLab.Tag, "-" + (equip.Prec - item.Prec));
						precSelLab.Color = Color.OrangeRed;
					}
					else if (item.Prec > equip.Prec)
					{
						precSelLab.Text = String.Format((string)precSelLab.Tag, "+" + (item.Prec - equip.Prec));
						precSelLab.Color = Color.LightGreen;
					}
					else
					{
						precSelLab.Text = String.Format((string)precSelLab.Tag, "0");
						precSelLab.Color = "#0CE2EB".ToColor();
					}

					if (equip.Def > item.Def)
					{
						defSelLab.Text = String.Format((string)defSelLab.Tag, "-" + (equip.Def - item.Def));
						defSelLab.Color = Color.OrangeRed;
					}
					else if (item.Def > equip.Def)
					{
						defSelLab.Text = String.Format((string)defSelLab.Tag, "+" + (item.Def - equip.Def));
						defSelLab.Color = Color.LightGreen;
					}
					else
					{
						defSelLab.Text = String.Format((string)defSelLab.Tag, "0");
						defSelLab.Color = "#0CE2EB".ToColor();
					}

					if (equip.DefM > item.DefM)
					{
						defPsqSelLab.Text = String.Format((string)defPsqSelLab.Tag, "-" + (equip.DefM - item.DefM));
						defPsqSelLab.Color = Color.OrangeRed;
					}
					else if (item.DefM > equip.DefM)
					{
						defPsqSelLab.Text = String.Format((string)defPsqSelLab.Tag, "+" + (item.DefM - equip.DefM));
						defPsqSelLab.Color = Color.LightGreen;
					}
					else
					{
						defPsqSelLab.Text = String.Format((string)defPsqSelLab.Tag, "0");
						defPsqSelLab.Color = "#0CE2EB".ToColor();
					}

					if (equip.Esq > item.Esq)
					{
						dodSelLab.Text = String.Format((string)dodSelLab.Tag, "-" + (equip.Esq - item.Esq));
						dodSelLab.Color = Color.OrangeRed;
					}
					else if (item.Esq > equip.Esq)
					{
						dodSelLab.Text = String.Format((string)dodSelLab.Tag, "+" + (item.Esq - equip.Esq));
						dodSelLab.Color = Color.LightGreen;
					}
					else
					{
						dodSelLab.Text = String.Format((string)dodSelLab.Tag, "0");
						dodSelLab.Color = "#0CE2EB".ToColor();
					}

					if (equip.Crit > item.Crit)
					{
						critSelLab.Text = String.Format((string)critSelLab.Tag, "-" + (equip.Crit - item.Crit));
						critSelLab.Color = Color.OrangeRed;
					}
					else if (item.Crit > equip.Crit)
					{
						critSelLab.Text = String.Format((string)critSelLab.Tag, "+" + (item.Crit - equip.Crit));
						critSelLab.Color = Color.LightGreen;
					}
					else
					{
						critSelLab.Text = String.Format((string)critSelLab.Tag, "0");
						critSelLab.Color = "#0CE2EB".ToColor();
					}

					if (equip.Vel > item.Vel)
					{
						velSelLab.Text = String.Format((string)velSelLab.Tag, "-" + (equip.Vel - item.Vel));
						velSelLab.Color = Color.OrangeRed;
					}
					else if (item.Vel > equip.Vel)
					{
						velSelLab.Text = String.Format((string)velSelLab.Tag, "+" + (item.Vel - equip.Vel));
						velSelLab.Color = Color.LightGreen;
					}
					else
					{
						velSelLab.Text = String.Format((string)velSelLab.Tag, "0");
						velSelLab.Color = "#0CE2EB".ToColor();
					}
				}
				else
				{
					// The selected button is an empty slot, so there is no item to compare.
					atqSelLab.Text = String.Empty;
					atqMagSelLab.Text = String.Empty;
					precSelLab.Text = String.Empty;
					defSelLab.Text = String.Empty;
					defPsqSelLab.Text = String.Empty;
					dodSelLab.Text = String.Empty;
					critSelLab.Text = String.Empty;
					velSelLab.Text = String.Empty;
				}
			}
			else
			{
				// No strip button is selected, as after a tab change or a slot removal.
				atqSelLab.Text = String.Empty;
				atqMagSelLab.Text = String.Empty;
				precSelLab.Text = String.Empty;
				defSelLab.Text = String.Empty;
				defPsqSelLab.Text = String.Empty;
				dodSelLab.Text = String.Empty;
				critSelLab.Text = String.Empty;
				velSelLab.Text = String.Empty;
			}
		}

		/// <summary>
		/// Deselects every tab, selects the released one and rebuilds the strip for its category.
		/// Clearing selectedButton first keeps the comparison column from showing an item of the
		/// previous tab.
		/// </summary>
		private void TabSelect(ButtonControl button)
		{
			this.selectedButton = null;
			for (int i = 0; i < Tabs.Count; i++)
				Tabs[i].Selected = false;

			button.Selected = true;
			UpdateItems();
		}

		/// <summary>
		/// Holds the last item equipped by a double tap in ButtonClick; nothing in this class reads
		/// it.
		/// </summary>
		public IItem SelectedItem { get; set; }

		/// <summary>
		/// Marks the clicked strip button as the only selected one. On a double tap over a button
		/// that holds an item, it also records the item, shows its icon in the slot for the current
		/// tab's category, and equips it through AttributeHelper.UseItem before refreshing the
		/// labels.
		/// </summary>
		private void ButtonClick(ButtonControl button)
		{
			this.selectedButton = button;
			for (int i = 0; i < buttons.Count; i++)
			{
				var itemButton = buttons[i];
				itemButton.Selected = false;
			}
			var item = button.Tag as IItem;
			button.Selected = true;

			if (item != null && Core.Instance.InputManager.Gestures.Any(g => g.GestureType == GestureType.DoubleTap))
			{
				this.SelectedItem = item;
				var icon = selectedButton.GetControl<BackgroundControl>("Icon");
				// Reusing FormatIcon on the slot's Icon copies the texture and sets Visible back
				// to true, so a slot hidden by an earlier removal shows again.
				FormatIcon(icon.TextureName, SelectableButtons[(AttrItemTypeEnum)this.SelectedTab.Tag].GetControl<BackgroundControl>("Icon"));

				AttributeHelper.UseItem(Player.Current.Character, item);
			}
			// Runs on every click, so a single tap only updates the comparison and does not equip
			// anything.
			this.UpdateInformations();
		}
	}
}
