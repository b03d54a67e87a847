/*
 * Builds a report page around a data grid with alternating row styling, then adds toolbar items
 * that depend on the platform. Each item's command, and on Android its visibility, comes from a
 * binding whose Source is NameEntry. iOS gets one icon item bound to DisplayActionSheetCommand.
 * Android gets "Download PDF" and "Send" items in the overflow menu. Any other platform gets no
 * toolbar items.
 */
using LorroTix.Models.Reports;
using LorroTix.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.Licensing;
using Xamarin.Essentials;
using LorroTix.Controls;


namespace LorroTix.Views.Reports.ProductWiseProfitReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductWiseProfitReport : ContentPage
    {
        /// <summary>
        /// Serves as the Source of every toolbar binding below; having only a getter, it can be
        /// given a value only in this class's constructor or an initializer.
        /// </summary>
        public object NameEntry
        {
            get;
        }
        public ProductWiseProfitReport()
        {
            InitializeComponent();
            // With an AlternationCount of 2, rows 0, 2, 4 share one style and rows 1, 3, 5 share
            // the other.
            dataGrid.AlternationCount = 2;
            dataGrid.GridStyle = new TableStyles();
            // All three items are created on every platform, but only those added to ToolbarItems
            // in the switch are shown.
            BindableToolbarItem Download_Excel_Command = new BindableToolbarItem();
            BindableToolbarItem Download_PDF_Command = new BindableToolbarItem();
            BindableToolbarItem Send_Command = new BindableToolbarItem();
            switch (Device.RuntimePlatform)
            {
                case "iOS":
                    Download_Excel_Command.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = "DisplayActionSheetCommand"
                    });
                    // Visibility is fixed here rather than bound, and Primary order places the
                    // icon directly on the navigation bar.
                    Download_Excel_Command.IsVisible = true;
                    Download_Excel_Command.IconImageSource = "toolbar.png";
                    Download_Excel_Command.Order = ToolbarItemOrder.Primary;
                    this.ToolbarItems.Add(Download_Excel_Command);
                    break;
                case "Android":
                    Download_PDF_Command.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = "PDFCommand"
                    });
                    Download_PDF_Command.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = "ShowCopyPrintButton"
                    });
                    // Secondary order puts the item in the overflow menu, where it is shown by its
                    // Text.
                    Download_PDF_Command.Order = ToolbarItemOrder.Secondary;
                    Download_PDF_Command.Text = "Download PDF";
                    this.ToolbarItems.Add(Download_PDF_Command);


                    Send_Command.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = "SendCommand"
                    });
                    // Uses the same ShowCopyPrintButton path as the PDF item, so both items show
                    // or hide together.
                    Send_Command.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = "ShowCopyPrintButton"
                    });
                    Send_Command.Order = ToolbarItemOrder.Secondary;
                    Send_Command.Text = "Send";
                    this.ToolbarItems.Add(Send_Command);
                    break;
            }
        }
    }
}
