using System;

namespace Futuron.Screens
{
    // Helper class represents a single entry in a MenuScreen. By default this
    // just draws the entry text string, but it can be customized to display menu
    // entries in different ways. This also provides an event that will be raised
    // when the menu entry is selected.
    public class MenuEntry
    {
        // Text is exposed so it can be modified. If you make this more sophisticated
        // (e.g. with langauge lookups), you could make this read-only.
        public string Title;

        // Description
        public string Description;

        // Type of screen to be created on click
        public Type ScreenType;

        // Needs to load content?
        public bool NeedsLoading;

        /// <summary>
        /// ScreenType is stored as given; nothing here checks what type it is.
        /// </summary>
        public MenuEntry(string title, string description, Type screenType, bool needsLoading)
        {
            this.Title = title;
            this.Description = description;
            this.ScreenType = screenType;
            this.NeedsLoading = needsLoading;
        }



    }


}
