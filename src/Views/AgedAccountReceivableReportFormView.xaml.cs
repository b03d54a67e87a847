/*
 * Builds a page showing a report in a data grid and adds toolbar items that depend on the
 * platform. The constructor styles the grid, then creates toolbar items whose commands, and on
 * Android whose visibility, come from bindings to properties of NameEntry. iOS gets one primary
 * item, Android gets two secondary menu items, and other platforms get none.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgedAccountReceivableReportFormView : ContentPage
    {
        public AgedAccountReceivableReportFormView()
        {
            InitializeComponent();
            // Rows cycle through two alternation states, so neighbouring rows can be styled
            // differently.
            dataGrid.AlternationCount = 2;

            dataGrid.GridStyle = new CustomStyle();
            // All three items are created on every platform, but each branch below adds only its
            // own.
            var mint = new Controls.BindableToolbarItem();
            var send = new Controls.BindableToolbarItem();
            var copyPrint = new Controls.BindableToolbarItem();
            // Only the iOS and Android cases exist, so on any other platform the page has no
            // toolbar items.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    {
                        mint.SetBinding(MenuItem.CommandProperty, new Binding
                        {
                            Source = NameEntry,
                            Path = "DisplayActionSheetCommand"
                        });
                        // This item's visibility is fixed, not bound, unlike the Android items.
                        mint.IsVisible = true;
                        mint.IconImageSource = "toolbar.png";
                        mint.Order = ToolbarItemOrder.Primary;
                        ToolbarItems.Add(mint);
                        break;
                    }
                case Device.Android:
                    {
                        copyPrint.SetBinding(MenuItem.CommandProperty, new Binding
                        {
                            Source = NameEntry,
                            Path = "PDFCommand"
                        });
                        copyPrint.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding
                        {
                            Source = NameEntry,
                            Path = "ShowCopyPrintButton"
                        });
                        copyPrint.Order = ToolbarItemOrder.Secondary;
                        copyPrint.Text = "Download PDF";
                        ToolbarItems.Add(copyPrint);
                        send.SetBinding(MenuItem.CommandProperty, new Binding
                        {
                            Source = NameEntry,
                            Path = "SendCommand"
                        });
                        // This item binds to the same ShowCopyPrintButton path as the PDF item, so
                        // the two show and hide together.
                        send.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding
                        {
                            Source = NameEntry,
                            Path = "ShowCopyPrintButton"
                        });
                        send.Order = ToolbarItemOrder.Secondary;
                        send.Text = "Send";
                        ToolbarItems.Add(send);
                        break;
                    }
            }
        }
        /// <summary>
        /// Every toolbar binding above uses this as its Source. Because it is get-only, only a
        /// constructor can assign it.
        /// </summary>
        public object NameEntry { get; }
    }
}
