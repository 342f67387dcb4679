/*
 * Shows the character's common items as a scrollable grid of slot buttons, with Use and Discard
 * actions and a name and description panel. LoadContent builds the layout and keeps the scroll
 * container and labels in fields; UpdateItems must run after it, since it refills those controls
 * from Player.Current.Character.Items. Clicking a slot goes through ButtonClick, which records the
 * selection that UseItem and DeleteItem act on. Both remove the item from the inventory and
 * rebuild the grid, which clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Futuron.Attribute;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using Nucleus.UI;
using Nucleus.UI.Controls;

namespace Futuron
{
    public class ItemsScreenControl : UIControl
    {
        List<ButtonControl> buttons = new List<ButtonControl>();

        private ScrollContainerControl contentItems;
        private ButtonControl selectedButton;

        private LabelControl nameItem;
        private LabelControl descriptionItem;

        public ItemsScreenControl()
        {
            Enabled = false;
        }

        private ButtonControl GetItemButton(String text, String texture)
        {
            var button = new ButtonControl(30, 30);
            
            button.ButtonTextureName = @"textures\ui\item_icon";
            button.ButtonTextureNamePress = @"textures\ui\item_icon_hover";

            // Only slots with a texture get an icon, so empty slots and items without a texture
            // show just the frame.
            if (!String.IsNullOrEmpty(texture))
            {
                // The icon is inset 5 on each side of the 30x30 button, so 5 + 20 + 5 fills the
                // width exactly.
                var icon = button.AddControl("Icon", new BackgroundControl());
                icon.Top = 5;
                icon.Left = 5;
                icon.Width = 20;
                icon.Height = 20;
                icon.TextureName = texture;
            }

            return button;
        }

        public Texture2D Background { get; set; }

        public override void LoadContent()
        {
            Background = Core.Instance.ContentManager.Load<Texture2D>("textures\\ui\\attributes_screen_withoutbackground");
            base.LoadContent();

            var back = this.AddControl("BackContentItems", new BackgroundControl("textures\\ui\\itemsbox"));
            back.Width = 338;
            back.Height = 100;
            back.Left = 32;
            back.Top = 56;

            contentItems = this.AddControl("ContentItems", new ScrollContainerControl());
            contentItems.Width = 315;
            contentItems.Height = 80;
            contentItems.Left = 40;
            contentItems.Top = 70;
            contentItems.MaxRows = 2;
            contentItems.ScrollType = ScrollTypeEnum.Vertical;

            var itemsTexts = Core.Instance.LanguageManager.GetDatabase("items");

            var useButton = this.AddControl("UseItemButton", new ButtonControl(82, 44));
            useButton.ButtonTextureName = @"textures\ui\button_use_item";
            useButton.ButtonTextureNamePress = @"textures\ui\button_use_item_hover";
            useButton.Text = itemsTexts.GetString("useitem");
            useButton.Left = 33;
            useButton.Top = 163;
            // Label offsets are multiplied by GlobalScale, unlike the button's own Left and Top.
            useButton.Label.Top = 16 * UIControl.GlobalScale.Y;
            useButton.Label.Left = 25 * UIControl.GlobalScale.X;
            useButton.Label.Color = Color.White;
            useButton.OnRelease.Add(UseItem);

            var deleteButton = this.AddControl("DeleteItemButton", new ButtonControl(82, 44));
            deleteButton.ButtonTextureName = @"textures\ui\button_use_item";
            deleteButton.ButtonTextureNamePress = @"textures\ui\button_use_item_hover";
            deleteButton.Text = itemsTexts.GetString("discard");
            // Discard sits directly to the right of Use with a 5-unit gap and shares its row at
            // Top 163.
            deleteButton.Left = useButton.Left+ useButton.Width + 5;
            deleteButton.Top = 163;
            deleteButton.Label.Top = 16 * UIControl.GlobalScale.Y;
            deleteButton.Label.Left = 25 * UIControl.GlobalScale.X;
            deleteButton.Label.Color = Color.White;
            deleteButton.OnRelease.Add(DeleteItem);

            nameItem = this.AddControl("NameItemLabel", new LabelControl());
            nameItem.Top = 165 * UIControl.GlobalScale.Y;
            nameItem.Left = 213 * UIControl.GlobalScale.X;
            nameItem.Color = Color.White;

            nameItem.Text = itemsTexts.GetString("itemname");
            
            descriptionItem = this.AddControl("DescriptionItemText", new LabelControl());
            descriptionItem.Color = Color.CornflowerBlue;
            descriptionItem.Left = 213 * UIControl.GlobalScale.X;
            // Stacks the description under the name label using the name label's height at load
            // time, while it holds the "itemname" text.
            descriptionItem.Top = nameItem.Top + nameItem.Height;
            descriptionItem.IsMultiline = true;
            descriptionItem.IsFixedWidth = true;
            descriptionItem.Width = 160 * UIControl.GlobalScale.X; 
            descriptionItem.Text = "Description text about the selected item, in rare cases it can create a bug";
        }

        #region ButtonHandles
        public void UseItem(ButtonControl button)
        {
            // An empty slot has no Tag and no selection means a null field, so in both cases
            // nothing happens.
            if (selectedButton != null && selectedButton.Tag != null)
            {
                var item = selectedButton.Tag as IItem;
                // The item is applied to the character before it is removed from the inventory,
                // then the grid is rebuilt without it.
                AttributeHelper.UseItem(Player.Current.Character, item);

                Player.Current.Character.Items.Remove(item);
                UpdateItems();
            }
        }

        public void DeleteItem(ButtonControl button)
        {
            if (selectedButton != null && selectedButton.Tag != null)
            {
                var item = selectedButton.Tag as IItem;
                // Discarding removes the item without applying it.
                Player.Current.Character.Items.Remove(item);
                UpdateItems();
            }
        }

        #endregion


        #region Public Methods

        public void UpdateItems()
        {
            // Every slot's button is tracked here; ButtonClick uses this list to clear the old
            // highlight.
            buttons.Clear();
            contentItems.Clear();
            // Rebuilding replaces every button, so the old selection and its labels are cleared
            // rather than left pointing at a removed slot.
            selectedButton = null;

            nameItem.Text = string.Empty;
            descriptionItem.Text = string.Empty;

            var items = Player.Current.Character.Items.GetByType(ItemTypeEnum.Comum);
            // At least 20 slots are shown: 3 items give 3 filled and 17 empty buttons, while 25
            // items give 25 filled ones.
            var count = Math.Max(20, items.Count());

            for (int i = 0; i < count; i++)
            {
                // ElementAtOrDefault yields null past the last item, which sends indices beyond
                // the item count to the empty-slot branch.
                var item = Player.Current.Character.Items.GetByType(ItemTypeEnum.Comum).ElementAtOrDefault(i);
                if (item != null)
                {
                    var icon = contentItems.AddNewItem(GetItemButton(item.Name, item.TextureName));
                    icon.Tag = item;
                    icon.OnRelease.Add(ButtonClick);
                    buttons.Add(icon);
                }
                else
                {
                    // Empty slots can still be selected but carry no Tag, so Use and Discard
                    // ignore them.
                    var icon = contentItems.AddNewItem(GetItemButton(null, null));
                    icon.OnRelease.Add(ButtonClick);
                    buttons.Add(icon);
                }
            }
        }

        private void ButtonClick(ButtonControl button)
        {
            selectedButton = button;

            // Clears the highlight on every tracked slot before marking the clicked one, so only
            // one slot is selected.
            for (int i = 0; i < buttons.Count; i++)
            {
                var b = buttons[i];
                b.Selected = false;
            }

            var item = button.Tag as IItem;
            button.Selected = true;

            // Empty slots carry no Tag, so the labels are blanked instead of showing details left
            // over from an earlier selection.
            if (item != null)
            {
                nameItem.Text = item.Name;
                descriptionItem.Text = item.Description;
            }
            else
            {
                nameItem.Text = string.Empty;
                descriptionItem.Text = string.Empty;
            }
        }
        #endregion
    }
}
