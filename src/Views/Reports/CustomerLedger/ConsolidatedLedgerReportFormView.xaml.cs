/*
 * Sets up a report page whose data grid draws alternating row styles, then adds toolbar items that
 * differ by platform. On iOS it adds one icon item whose command binds to the
 * "DisplayActionSheetCommand" path. On Android it adds "Download PDF" and "Send" items, each with
 * a command path and with visibility bound to "ShowCopyPrintButton". All bindings use NameEntry as
 * their source.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.ViewModels;
using LorroTix.Models;
using LorroTix.Views;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using LorroTix.Views.Reports.CustomerLedger;
using LorroTix.Controls;
using Device = Xamarin.Forms.Device;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;


namespace LorroTix.Views.Reports.CustomerLedger
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsolidatedLedgerReportFormView : ContentPage
    {
        private ConsolidatedLedgerReportFormView ConsolidatedLedgerReportForm;
        private SfButton fullScreenPopupButton;
        private SfDataGrid dataGrid;
        private SfDataPager dataPager;
        private SfPopupLayout FullScreenDialog;

        public object NameEntry { get; }
        public ConsolidatedLedgerReportFormView()
        {
            InitializeComponent();
            // With an AlternationCount of 2, row styling alternates on every other row.
            this.dataGrid.AlternationCount = 2;
            this.dataGrid.GridStyle = new CustomStyles();

            // All three items are created on every platform, but only those for the running
            // platform are added to ToolbarItems.
            BindableToolbarItem toolbarItemFilter = new BindableToolbarItem();
            BindableToolbarItem toolbarItemPrint3Dot = new BindableToolbarItem();
            BindableToolbarItem toolbarItemSend3Dot = new BindableToolbarItem();

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // The command is looked up by path name on the binding source.
                    toolbarItemFilter.SetBinding(ToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                    toolbarItemFilter.IsVisible = true;
                    toolbarItemFilter.IconImageSource = "toolbar.png";
                    // Primary order shows the icon directly in the toolbar bar.
                    toolbarItemFilter.Order = ToolbarItemOrder.Primary;
                    this.ToolbarItems.Add(toolbarItemFilter);
                    break;
                case Device.Android:
                    toolbarItemPrint3Dot.SetBinding(ToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                    // Both Android items bind visibility to the same path, so they show and hide
                    // together.
                    toolbarItemPrint3Dot.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    // Secondary order places the item in the overflow menu rather than the bar.
                    toolbarItemPrint3Dot.Order = ToolbarItemOrder.Secondary;
                    toolbarItemPrint3Dot.Text = "Download PDF";
                    this.ToolbarItems.Add(toolbarItemPrint3Dot);
                    toolbarItemSend3Dot.SetBinding(ToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                    toolbarItemSend3Dot.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    toolbarItemSend3Dot.Order = ToolbarItemOrder.Secondary;
                    toolbarItemSend3Dot.Text = "Send";
                    this.ToolbarItems.Add(toolbarItemSend3Dot);
                    break;
                // Any other platform gets no toolbar items.
                default:
                    break;
            }
        }
    }
}
