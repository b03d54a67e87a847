/*
 * Sets up a report page: after the XAML loads, it styles the grid and adds toolbar items whose
 * commands and visibility are bound by property path to NameEntry. On iOS one primary icon item is
 * added, and on Android two secondary text items are added. Any other platform gets no toolbar
 * items.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryDetailWithValueReportFormView : ContentPage
    {
        public object NameEntry { get; }

        public InventoryDetailWithValueReportFormView()
        {
            // InitializeComponent must run first, because dataGrid comes from the XAML it loads.
            InitializeComponent();

            dataGrid.AlternationCount = 2;
            dataGrid.GridStyle = new Styles();

            // All three items are created on every platform, but only the ones for the running
            // platform are added to ToolbarItems.
            var takePictureItem = new BindableToolbarItem();
            var copyPrintItem = new BindableToolbarItem();
            var sendItem = new BindableToolbarItem();
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    takePictureItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                    takePictureItem.IsVisible = true;
                    takePictureItem.IconImageSource = "toolbar.png";
                    takePictureItem.Order = ToolbarItemOrder.Primary;
                    ToolbarItems.Add(takePictureItem);
                    break;
                case Device.Android:
                    copyPrintItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                    copyPrintItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    copyPrintItem.Order = ToolbarItemOrder.Secondary;
                    copyPrintItem.Text = "Download PDF";
                    ToolbarItems.Add(copyPrintItem);

                    sendItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                    // Both Android items bind IsVisible to the same ShowCopyPrintButton path, so
                    // they show and hide together.
                    sendItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    sendItem.Order = ToolbarItemOrder.Secondary;
                    sendItem.Text = "Send";
                    ToolbarItems.Add(sendItem);
                    break;
            }
        }
    }
}
