/*
 * Builds the customer balances report page: a data grid with alternating row styling and a custom
 * style, plus toolbar items that depend on the platform. On iOS one secondary icon item opens an
 * action sheet through a bound command. On Android two secondary text items, Download PDF and
 * Send, take their commands and visibility from bindings whose source is NameEntry.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using LorroTix.Controls;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerBalancesReportFormView : ContentPage
    {
        public object NameEntry { get; }

        public CustomerBalancesReportFormView()
        {
            // Must run before the grid settings, because it creates dataGrid from the XAML.
            InitializeComponent();
            // With a count of 2, rows 0, 2, 4 use the normal row style and rows 1, 3, 5 use the
            // alternate one.
            dataGrid.AlternationCount = 2;
            dataGrid.GridStyle = new CustomStyles();
           

            // All three items are created on every platform, but each case adds only its own items
            // to ToolbarItems.
            var actionControl = new BindableToolbarItem();
            var downloadControl = new BindableToolbarItem();
            var emailButton = new BindableToolbarItem();

            // Platforms other than iOS and Android match no case, so they get no toolbar items
            // from this code.
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {

                case Device.iOS:
                    {
                        actionControl.SetBinding(MenuItem.CommandProperty, new Binding
                        {
                            Source = NameEntry,
                            Path = "DisplayActionSheetCommand"
                        });
                        // Visibility is fixed here, while on Android it follows a bound property.
                        actionControl.IsVisible = true;
                        actionControl.IconImageSource = "toolbar.png";
                        actionControl.Order = ToolbarItemOrder.Secondary;
                        ToolbarItems.Add(actionControl);
                    }
                    break;
                case Device.Android:
                    {
                        downloadControl.SetBinding(MenuItem.CommandProperty, new Binding
                        {
                            Source = NameEntry,
                            Path = "PDFCommand"
                        });
                        // Both Android items bind visibility to the same ShowCopyPrintButton path,
                        // so they appear and disappear together.
                        downloadControl.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                        {
                            Source = NameEntry,
                            Path = "ShowCopyPrintButton"
                        });
                        downloadControl.Order = ToolbarItemOrder.Secondary;
                        downloadControl.Text = "Download PDF";
                        ToolbarItems.Add(downloadControl);

                        emailButton.SetBinding(MenuItem.CommandProperty, new Binding
                        {
                            Source = NameEntry,
                            Path = "SendCommand"
                        });
                        emailButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                        {
                            Source = NameEntry,
                            Path = "ShowCopyPrintButton"
                        });
                        emailButton.Order = ToolbarItemOrder.Secondary;
                        emailButton.Text = "Send";
                        ToolbarItems.Add(emailButton);
                    }
                    break;
            }
        }
    }
}
