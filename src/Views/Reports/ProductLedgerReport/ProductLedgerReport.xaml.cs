/*
 * Builds a report page with a styled data grid and toolbar items that differ by platform. Each
 * item's command, and on Android its visibility, is bound to a property on NameEntry. iOS gets one
 * primary icon item that opens an action sheet. Android gets two overflow items, Download PDF and
 * Send. Other platforms get no items.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using LorroTix.Views;
using LorroTix.Models;
using Syncfusion.XForms.Buttons;
using LorroTix.Controls;

namespace LorroTix.Views.Reports.ProductLedgerReport
{
    /// <summary>
    /// This page is designed to display the ProductLedgerReport list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductLedgerReport : ContentPage
    {

        /// <summary>
        /// Source of every toolbar binding created in the constructor.
        /// </summary>
        public object NameEntry { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductLedgerReport"/> class
        /// </summary>
        public ProductLedgerReport()
        {
            // Must run first so that dataGrid, declared in XAML, exists before its properties are
            // set below.
            InitializeComponent();
            // With a count of 2, alternate rows share a style: rows 0, 2 and 4 get one style and
            // rows 1, 3 and 5 the other.
            this.dataGrid.AlternationCount = 2;
            this.dataGrid.GridStyle = new CustomStyles();
            // All three items are created on every platform, but only those added in the matching
            // case appear on the page.
            BindableToolbarItem toolbarItem = new BindableToolbarItem();
            BindableToolbarItem pdfbtn = new BindableToolbarItem();
            BindableToolbarItem sendbtn = new BindableToolbarItem();
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:

                    toolbarItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                    toolbarItem.IsVisible = true;
                    toolbarItem.IconImageSource = "toolbar.png";
                    toolbarItem.Order = ToolbarItemOrder.Primary;
                    this.ToolbarItems.Add(toolbarItem);
                    break;
                case Device.Android:

                    pdfbtn.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                    // Visibility is bound rather than fixed, so the item follows
                    // ShowCopyPrintButton whenever that value changes.
                    pdfbtn.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    pdfbtn.Order = ToolbarItemOrder.Secondary;
                    pdfbtn.Text = "Download PDF";
                   this.ToolbarItems.Add(pdfbtn);

                    sendbtn.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                    sendbtn.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    sendbtn.Order = ToolbarItemOrder.Secondary;
                    sendbtn.Text = "Send";
                    this.ToolbarItems.Add(sendbtn);
                    break;
            }
        }
    }
}
