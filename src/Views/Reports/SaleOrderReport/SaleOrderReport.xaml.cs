using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.SaleOrderReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderReport : ContentPage
    {
        public object NameEntry { get;}

        public SaleOrderReport()
        {
            InitializeComponent();
            // An alternation count of 2 makes every second row take the alternate row style, which
            // gives the striped grid.
            dataGrid.AlternationCount = 2;                    
            dataGrid.GridStyle = new CustomStyle();
            // All three items are created on every platform, but only iOS or Android adds any of
            // them, so other platforms show no toolbar actions.
            var actionSheetToolbarItem = new Controls.BindableToolbarItem();
            var pdf = new Controls.BindableToolbarItem();
            var send = new Controls.BindableToolbarItem();

            switch (Device.RuntimePlatform)
            {
                case (Device.iOS):
                    {
                        // iOS gets a single primary icon whose command opens the action sheet.
                        actionSheetToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                        actionSheetToolbarItem.IsVisible = true;
                        actionSheetToolbarItem.IconImageSource = "toolbar.png";
                        actionSheetToolbarItem.Order = ToolbarItemOrder.Primary;
                        ToolbarItems.Add(actionSheetToolbarItem);
                    }
                    break;
                case (Device.Android):
                    {
                        pdf.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                        // Both Android items bind visibility to the same ShowCopyPrintButton flag,
                        // so they appear and hide together.
                        pdf.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                        // Secondary items go to the Android overflow menu.
                        pdf.Order = ToolbarItemOrder.Secondary;
                        pdf.Text = "Download PDF";
                        ToolbarItems.Add(pdf);
                    }
                    {
                        send.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                        send.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                        send.Order = ToolbarItemOrder.Secondary;
                        send.Text = "Send";
                        ToolbarItems.Add(send);
                    }
                    break;
            }
        }
    }
}
