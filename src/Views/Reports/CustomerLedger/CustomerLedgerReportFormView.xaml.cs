/*
 * Sets up a customer ledger report page: after loading its XAML, it swaps the full-screen filter
 * popup's header and body, styles the data grid and adds toolbar items that depend on the
 * platform. The toolbar items take their commands, and on Android their visibility, from the
 * object in NameEntry. Android gets PDF download and send in the overflow menu, while iOS gets a
 * single icon that opens an action sheet. Other platforms get no toolbar items.
 */
using Syncfusion.SfDataGrid.XForms;
using LorroTix.Controls;
using LorroTix.Extensions;
using LorroTix.Models.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.CustomerLedger
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerLedgerReportFormView : ContentPage
    {
        public CustomerLedgerReportFormView()
        {
            InitializeComponent();
            // The filter sheet takes the header of the GridStyleAndFilterHeader piece and the form of the
            // FilterForm piece, in place of the XAML's form of another program (branch ledger, store,
            // guest), which binds nothing this view model has.
            FullScreenDialog.PopupView.HeaderTemplate = FilterHeaderTemplate;
            // DataTemplate calls LoadDataTemplate each time the popup builds its body, and the
            // form template is given this page as its root.
            FullScreenDialog.PopupView.ContentTemplate = new DataTemplate(new FilterFormTemplate { root = this }.LoadDataTemplate);
            // A count of 2 makes the grid alternate row styling between two states, so odd and
            // even rows differ.
            dataGrid.AlternationCount = 2;
            dataGrid.GridStyle = new CustomStyles();

            BindableToolbarItem toolbarItem = new BindableToolbarItem();
            BindableToolbarItem downloadPdfToolbarItem = new BindableToolbarItem();
            BindableToolbarItem sendToolbarItem = new BindableToolbarItem();

            // Each binding below reads from whatever object NameEntry holds at this point, so that
            // object must be in place before this switch runs.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    downloadPdfToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding("PDFCommand", source: NameEntry));
                    // Both Android items bind to the same ShowCopyPrintButton flag, so they appear
                    // and hide together.
                    downloadPdfToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));
                    downloadPdfToolbarItem.Order = ToolbarItemOrder.Secondary;
                    downloadPdfToolbarItem.Text = "Download PDF";
                    ToolbarItems.Add(downloadPdfToolbarItem);

                    sendToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding("SendCommand", source: NameEntry));
                    sendToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));
                    sendToolbarItem.Order = ToolbarItemOrder.Secondary;
                    sendToolbarItem.Text = "Send";
                    ToolbarItems.Add(sendToolbarItem);
                    break;

                case Device.iOS:
                    toolbarItem.SetBinding(MenuItem.CommandProperty, new Binding("DisplayActionSheetCommand", source: NameEntry));
                    // Unlike the Android items, visibility here is fixed to true rather than
                    // bound.
                    toolbarItem.IsVisible = true;
                    toolbarItem.IconImageSource = "toolbar.png";
                    toolbarItem.Order = ToolbarItemOrder.Primary;
                    ToolbarItems.Add(toolbarItem);
                    break;
            }
        }

        /// <summary>
        /// Being get-only, this can be set only from a constructor or an initializer. It is the
        /// binding source for all three toolbar items above.
        /// </summary>
        public object NameEntry { get; }
    }
}
