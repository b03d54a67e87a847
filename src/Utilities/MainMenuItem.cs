using System;
using LorroTix.Enumerations;

namespace LorroTix.Utilities
{
    /// <summary>
    /// One entry of the side menu: a group header (the Parent of a MainMenuItemList) or a screen
    /// in a group. Tapping it opens the page of ViewModelToLoad.
    /// </summary>
    public class MainMenuItem
    {
        public MenuItemType MenuItemType { get; set; }

        public string MenuText { get; set; }

        public Type ViewModelToLoad { get; set; }

        /// <summary>
        /// Whether a group shows its entries.
        /// </summary>
        public bool Expanded { get; set; }

        /// <summary>
        /// Whether a group has entries to show; a group without them opens its own page.
        /// </summary>
        public bool ShowExpandIcon { get; set; }

        /// <summary>
        /// The rotation of a group's arrow: turned over while the group is expanded.
        /// </summary>
        public double StateIcon => Expanded ? 180 : 0;
    }
}
