/*
 * Sets up a report page whose grid shades alternate rows and whose toolbar differs by platform.
 * The toolbar items get their commands, and on Android their visibility, by binding to named
 * properties on the NameEntry object. iOS gets one icon item for an action sheet command; Android
 * gets PDF-download and send items; other platforms get none.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LorroTix.Models;
using LorroTix.Controls;
using LorroTix.ViewModels;

using Syncfusion.XForms.Buttons; // Needed for the Filter Modal Button
using Syncfusion.SfDataGrid.XForms; //To DataGrid Controls
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.PopupLayout;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerDeliveryReportFormView : ContentPage
    {
        /// <summary>
        /// Used as the Source of every toolbar binding below, so the paths must exist on whatever
        /// object this holds.
        /// </summary>
        public object NameEntry { get; }

        public CustomerDeliveryReportFormView()
        {
            // Must run first, because dataGrid is created from the XAML and is used on the next
            // lines.
            InitializeComponent();

            this.dataGrid.AlternationCount = 2;
            this.dataGrid.GridStyle = new GridStyles();

            // All three items are created on every platform, but only those for the current
            // platform are set up and added.
            BindableToolbarItem siteInfoButton = new BindableToolbarItem();
            BindableToolbarItem copyPrintButton = new BindableToolbarItem();
            BindableToolbarItem PrintButton = new BindableToolbarItem();
            switch ( Device.RuntimePlatform )
            {
                case Device.iOS:
                {
                    siteInfoButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "DisplayActionSheetCommand" });
                    siteInfoButton.IsVisible = true;
                    siteInfoButton.IconImageSource = "toolbar.png";
                    siteInfoButton.Order = ToolbarItemOrder.Primary;
                    this.ToolbarItems.Add(siteInfoButton);
                    break;
                }
                case Device.Android :
                {
                    copyPrintButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "PDFCommand" });
                    // Both Android items bind IsVisible to the same ShowCopyPrintButton path, so
                    // they show and hide together.
                    copyPrintButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    // Secondary order places the item in the overflow menu instead of showing it
                    // as a toolbar icon.
                    copyPrintButton.Order = ToolbarItemOrder.Secondary;
                    copyPrintButton.Text = "Download PDF";
                    this.ToolbarItems.Add(copyPrintButton);

                    PrintButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SendCommand" });
                    PrintButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    PrintButton.Order = ToolbarItemOrder.Secondary;
                    PrintButton.Text = "Send";
                    this.ToolbarItems.Add(PrintButton);

                    break;
                }
            }
        }
    }
}
