/*
 * Shows a scrolling list whose items stay highlighted once chosen. AddItem sizes each item to the
 * width left beside the vertical scroll bar and hooks its release to SelectItem. SelectItem
 * records SelectedItem, clears every item's Selected flag, sets the released item's flag, then
 * calls each handler in Select in the order they were added. Items filters the container's
 * children on every access.
 */
namespace Nucleus.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;

    public class ListBoxControl : ScrollContainerControl
    {
        public List<Action<ListBoxItem>> Select = new List<Action<ListBoxItem>>();

        public ListBoxItem SelectedItem { get; set; }

        public ListBoxControl()
        {
        }

        public ListBoxItem AddItem(ListBoxItem item)
        {
            item.KeepSelected = true;
            // Example: Width 300, a scroll bar 20 wide and GlobalScale.X of 1 give an item width
            // of 270.
            item.Width = this.Width - this.verticalScroll.Width - (10 * GlobalScale.X);
            item.OnRelease.Add(SelectItem);

            return this.AddNewItem(item);
        }

        private void SelectItem(ButtonControl button)
        {
            this.SelectedItem = (ListBoxItem)button;

            for (int i = 0; i < this.Items.Count(); i++)
            {
                this.Items.ElementAt(i).Selected = false;
                button.Selected = true;
            }

            for (int i = 0; i < this.Select.Count; i++)
            {
                this.Select[i]((ListBoxItem)button);
            }
        }

        public IEnumerable<ListBoxItem> Items
        {
            get
            {
                // The query is lazy, so each enumeration sees the container's current children.
                return this.Container.Controls.Values.Where(c => c is ListBoxItem).Select(i => (ListBoxItem)i);
            }
        }
    }
}
