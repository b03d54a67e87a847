/*
 * Builds this report page's toolbar according to the running platform. On iOS it adds one primary
 * icon item whose command is bound to DisplayActionSheetCommand. On Android it adds two secondary
 * items, "Download PDF" and "Send", bound to PdfCommand and SendCommand, with both visibilities
 * bound to ShowCopyPrintButton. Each binding takes NameEntry as its source.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Services;
using LorroTix.Models;
using LorroTix.Controls;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Helper;
using Syncfusion.XForms.ComboBox;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Acr.UserDialogs;

namespace LorroTix.Views.Reports.ProfitOrLossReport
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfitOrLossReport : ContentPage
    {
        /// <summary>
        /// Get-only property used as the Source of every toolbar binding created in the
        /// constructor.
        /// </summary>
        public object NameEntry { get; }

        /// <summary>
        /// Intializes new instance for ProfitOrLoss  page
        /// </summary>
        public ProfitOrLossReport()
        {   
            // Loads the XAML-declared page content before the toolbar items are built.
            InitializeComponent();
            // All three items are created up front: the iOS branch uses only menuItem, and the
            // Android branch uses menuItem1 and menuItem2.
            var menuItem = new BindableToolbarItem();
            var menuItem1 = new BindableToolbarItem();
            var menuItem2 = new BindableToolbarItem();
            // Any platform other than iOS or Android matches no case, so this constructor adds no
            // toolbar items there.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    menuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "DisplayActionSheetCommand"
                    });
                    // The iOS item is always visible and shows only an icon, while the Android
                    // items show text and follow ShowCopyPrintButton.
                    menuItem.IsVisible = true;
                    menuItem.IconImageSource = "toolbar.png";
                    menuItem.Order = ToolbarItemOrder.Primary;
                    this.ToolbarItems.Add(menuItem);
                    break;
                case Device.Android:
                    menuItem1.SetBinding(MenuItem.CommandProperty, new Binding() { Source = NameEntry, Path = "PdfCommand" });
                    menuItem1.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding() { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    // Secondary order puts the item in the overflow menu rather than on the bar
                    // itself.
                    menuItem1.Order = ToolbarItemOrder.Secondary;
                    menuItem1.Text = "Download PDF";
                    this.ToolbarItems.Add(menuItem1);
                    // This item shares menuItem1's visibility binding, so the two Android items
                    // appear or hide together.
                    menuItem2.SetBinding(MenuItem.CommandProperty, new Binding() { Source = NameEntry, Path = "SendCommand" });
                    menuItem2.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding() { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    menuItem2.Order = ToolbarItemOrder.Secondary;
                    menuItem2.Text = "Send";
                    this.ToolbarItems.Add(menuItem2);
                    break;
            }
        }
    }
}
