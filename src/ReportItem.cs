/*
 * Describes one report entry: title, description, view model type, menu item type and group name.
 */
using LorroTix.Enumerations;
using System;

class ReportItem
{
    public string Title { get; set; }

    public string Description { get; set; }

    public Type ViewModel { get; set; }

    public MenuItemType MenuItemType { get; set; }
    public string GroupName { get; internal set; }
}
