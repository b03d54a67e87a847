/*
 * Describes one main-menu entry: its kind, its display text, and a view-model held as a Type
 * rather than an instance.
 */
using System;
using LorroTix.Enumerations;

namespace LorroTix.Models
{
    public class MainMenuItem
    {
        public MenuItemType MenuItemType { get; set; }

        public string MenuText { get; set; }

        public Type ViewModelToLoad { get; set; }
    }
}
