/*
 * Builds the sync page from XAML, then adds toolbar items for the current platform, binding each
 * item's command by property name to the object in NameEntry. iOS gets one icon button in the bar,
 * Android gets two text items in the overflow menu.
 */
using LorroTix.ViewModels;
using LorroTix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Sync
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncView : ContentPage
    {
        /// <summary>
        /// Binding source for every toolbar command created in the constructor.
        /// </summary>
        public object NameEntry { get; }
        public SyncView()
        {
            InitializeComponent();

            // All three items are created on every platform, but only the current platform's items
            // are added to ToolbarItems.
            BindableToolbarItem syncButton = new BindableToolbarItem();
            BindableToolbarItem syncAllButton = new BindableToolbarItem();
            BindableToolbarItem resetAndSyncAll = new BindableToolbarItem();
           
            // Platforms other than iOS and Android match no case and get no toolbar items from
            // this constructor.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    syncButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                     syncButton.IsVisible = true;
                    syncButton.IconImageSource = "toolbar.png";
                    syncButton.Order = ToolbarItemOrder.Primary;
                    
                    ToolbarItems.Add(syncButton);
                    break;
                case Device.Android:
                    syncAllButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SyncProcess" });
                    // Secondary order places the Android items in the overflow menu, so they show
                    // text instead of an icon.
                    syncAllButton.Order = ToolbarItemOrder.Secondary;
                    syncAllButton.Text = "Sync all";
                    ToolbarItems.Add(syncAllButton);

                    // The path is matched to a property name exactly, including its casing.
                    resetAndSyncAll.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "ResetSyncALl" });
                    resetAndSyncAll.Order = ToolbarItemOrder.Secondary;
                    resetAndSyncAll.Text = "Reset and sync all";
                    ToolbarItems.Add(resetAndSyncAll);
                    break;
            }

        }
    }
}
