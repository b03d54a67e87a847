/*
 * Builds the sale-return report page. After loading the XAML, it gives the data grid alternating
 * rows and a custom style. It then adds toolbar items that differ by platform, binding their
 * commands, and on Android their visibility, to paths on NameEntry. iOS gets one icon item that
 * runs an action-sheet command. Android gets two overflow items, download PDF and send, which
 * share one visibility flag. Two private helpers build data templates: one for a bold "Filter"
 * header and one for a row that shows a bound Name.
 */
using LorroTix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.SaleReturnReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnReport : ContentPage
    {
        /// <summary>
        /// Source object for every toolbar binding below, so it must expose
        /// DisplayActionSheetCommand, PDFCommand, SendCommand and ShowCopyPrintButton for those
        /// bindings to resolve.
        /// </summary>
        public object NameEntry { get; }

        public SaleReturnReport()
        {
            // Must run first, because dataGrid is declared in the XAML and only exists after this
            // call.
            InitializeComponent();
            // A count of 2 makes rows alternate between two styles, even and odd.
            dataGrid.AlternationCount = 2;
            dataGrid.GridStyle = new CustomsStyles();
            var toolbarItem = new BindableToolbarItem();
            var printToolbarItem = new BindableToolbarItem();
            var sendToolbarItem = new BindableToolbarItem();
            var platform = Device.RuntimePlatform;

            // Only iOS and Android are handled; any other platform matches no case, so the page
            // gets no toolbar items.
            switch (platform)
            {
                case Device.iOS:
                    toolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = "DisplayActionSheetCommand",
                    });
                    // Unlike the Android items, this item's visibility is fixed rather than bound.
                    toolbarItem.IsVisible = true;
                    toolbarItem.IconImageSource = "toolbar.png";
                    toolbarItem.Order = ToolbarItemOrder.Primary;
                    ToolbarItems.Add(toolbarItem);
                    break;
                case Device.Android:
                    printToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = "PDFCommand"
                    });
                    // Both Android items bind to the same ShowCopyPrintButton flag, so they appear
                    // and disappear together.
                    printToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = "ShowCopyPrintButton"
                    });
                    // Secondary order places the item in the overflow menu instead of showing it
                    // as an icon.
                    printToolbarItem.Order = ToolbarItemOrder.Secondary;
                    printToolbarItem.Text = "Download PDF";
                    ToolbarItems.Add(printToolbarItem);
                    sendToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = "SendCommand"
                    });
                    sendToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = "ShowCopyPrintButton"
                    });
                    sendToolbarItem.Order = ToolbarItemOrder.Secondary;
                    sendToolbarItem.Text = "Send";
                    ToolbarItems.Add(sendToolbarItem);
                    break;
            }
        }

        private DataTemplate CreateFilterHeaderTemplate()
        {
            // The lambda runs each time the template is instantiated, so every header gets its own
            // new layout.
            return new DataTemplate(() =>
            {
                var filterLayout = new StackLayout
                {
                    Padding = new Thickness(10, 10, 0, 0)
                };
                filterLayout.Children.Add(new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "Filter",
                    VerticalTextAlignment = TextAlignment.Center
                });
                return filterLayout;
            });
        }

        private static DataTemplate CreateNameItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                // Resolves against each item's BindingContext, so the bound item type needs a Name
                // property.
                nameLabel.SetBinding(Label.TextProperty, "Name");

                return new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal,
                    Children = { nameLabel }
                };
            });
        }
    }
}
