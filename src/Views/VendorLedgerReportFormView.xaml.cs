/*
 * Sets up the vendor ledger report page. After the XAML loads, it styles the data grid with
 * alternating rows and a custom style. It then adds toolbar items for the current platform,
 * binding their commands by path name to the object held in NameEntry. iOS gets one icon item,
 * Android gets two text items, and any other platform gets none.
 */
using Syncfusion.SfDataGrid.XForms;
using SQLite;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.ViewModels;
using LorroTix.Models;
using Autofac;
using LorroTix.Controls;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorLedgerReportFormView : ContentPage
    {
        /// <summary>
        /// Every toolbar binding below uses this value as its Source, so the command and visibility
        /// paths are resolved against it.
        /// </summary>
        public object NameEntry { get; }

        public VendorLedgerReportFormView()
        {
            // InitializeComponent must run first because dataGrid is created by the XAML loader.
            InitializeComponent();
            // With a count of 2, rows 0 and 2 share one style and row 1 gets the other.
            dataGrid.AlternationCount = 2;
            dataGrid.GridStyle = new CustomsStyle();

            // All three items are created on every platform, but only those added in the matching
            // case appear.
            var view = new BindableToolbarItem();
            var pdf = new BindableToolbarItem();
            var send = new BindableToolbarItem();

            // Add a toolbar button here
            switch (Device.RuntimePlatform)
            {
                // On iOS, visibility is set to true directly rather than bound, so this item stays
                // shown.
                case Device.iOS:
                    {
                        // set a toollbar bindable property
                        view.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });

                        // Show bindable
                        view.IsVisible = true;

                        view.IconImageSource = "toolbar.png";
                        view.Order = ToolbarItemOrder.Primary;
                        this.ToolbarItems.Add(view);

                        break;
                    }
                // Secondary order places these text items in the Android overflow menu rather than
                // on the bar.
                case Device.Android:
                    {
                        // set a toollbar bindable property
                        pdf.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });

                        // Show bindable
                        pdf.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                        
                        pdf.Order = ToolbarItemOrder.Secondary;
                        pdf.Text = "Download PDF";
                        this.ToolbarItems.Add(pdf);

                        // set a toollbar bindable property
                        send.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });

                        // Show bindable
                        send.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });

                        // Both Android items bind visibility to the same ShowCopyPrintButton path,
                        // so they show and hide together.
                        send.Order = ToolbarItemOrder.Secondary;
                        send.Text = "Send";
                        this.ToolbarItems.Add(send);

                        break;
                    }
            }
        }
    }
}
