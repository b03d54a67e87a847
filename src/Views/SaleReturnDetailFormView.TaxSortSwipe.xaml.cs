/*
 * Builds in code a tappable sort header for the sale-taxes list: a white-bordered frame around a
 * blue grid that holds a centered sort icon, all wrapped in a padded outer grid. Tapping anywhere
 * on the blue grid runs the list view's SaleTaxSortCommand, and the icon image comes from the
 * header's own binding context.
 */
using Xamarin.Forms;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using LorroTix.ViewModels;
using LorroTix;
using Acr.UserDialogs;
using Xamarin.Forms.Internals;
using Xamarin.Forms.StyleSheets;

namespace LorroTix.Views
{
    public partial class SaleReturnDetailFormView : ContentPage
    {
        private View CreateSaleTaxSortTemplate()
        {
            var saleTaxesListView = this.FindByName<SfListView>("saleTaxesListView");

            var sortTapGesture = new TapGestureRecognizer();
            // The path goes through the list view's BindingContext, so the command comes from the
            // list's view model rather than the header's inherited context.
            sortTapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.SaleTaxSortCommand", source: saleTaxesListView));
            // Binding to "." on the list view passes the SfListView object itself as the command
            // parameter.
            sortTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                new Binding(".", source: saleTaxesListView));

            var sortIcon = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 28d,
                WidthRequest = 28d
            };
            Grid.SetRow(sortIcon, 0);
            Grid.SetColumn(sortIcon, 0);
            // No source is given, so SortIcon resolves against whatever binding context the header
            // inherits.
            sortIcon.SetBinding(Image.SourceProperty, "SortIcon");

            var iconGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            iconGrid.Children.Add(sortIcon);

            var headerGrid = new Grid
            {
                Padding = new Thickness(10d, 10d, 10d, 10d),
                BackgroundColor = Color.FromHex("#009EDA"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            headerGrid.GestureRecognizers.Add(sortTapGesture);
            headerGrid.Children.Add(iconGrid);

            // The shadow is shown only on Android and UWP.
            var frame = new Frame
            {
                StyleId = "frame",
                Margin = new Thickness(1d, 10d, 1d, 1d),
                Padding = new Thickness(1d),
                CornerRadius = 2f,
                HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                BorderColor = Color.White,
                Content = headerGrid
            };

            var container = new Grid
            {
                Margin = new Thickness(1d),
                Padding = new Thickness(2d)
            };
            container.Children.Add(frame);

            return container;
        }
    }
}
