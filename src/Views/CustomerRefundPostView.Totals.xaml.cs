/*
 * Builds the list cell that shows a customer refund's totals. It has one row for the total in the
 * selected foreign currency and one for the total in the base currency, with a thin divider
 * between them. The foreign row and the divider appear only when the binding context's
 * ShowExchangeRate is true. Every binding here has no explicit source, so it resolves against the
 * binding context the cell inherits.
 */
using LorroTix.Behaviors;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class CustomerRefundPostView : ContentPage
    {
        private ViewCell CreateRefundTotalsCell()
        {
            object decimalConverter;
            // The page's own resources are checked first; if they lack the key, the
            // application-level dictionary supplies the converter shared by both amount bindings.
            if (!Resources.TryGetValue("DecimalConverter", out decimalConverter))
                decimalConverter = Application.Current.Resources["DecimalConverter"];

            var foreignTotalLabel = new Label { FontSize = 12, TextColor = Color.Green };
            // The caption follows the selected currency, so a code of EUR reads "Total Amount
            // (EUR):".
            foreignTotalLabel.SetBinding(Label.TextProperty, new Binding("SelectedCurrency.Code", stringFormat: "Total Amount ({0}):"));

            var foreignTotalBehavior = new DecimalFormatBehavior();
            // The amount reaches the label only through the behavior's TextProperty, which goes
            // through the decimal converter in both directions.
            foreignTotalBehavior.SetBinding(DecimalFormatBehavior.TextProperty,
                new Binding("CustomerRefund.TotalAmountInForgienCurrency", BindingMode.TwoWay, (IValueConverter)decimalConverter));
            var foreignTotalValue = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.End, TextColor = Color.Black };
            foreignTotalValue.Behaviors.Add(foreignTotalBehavior);

            var foreignTotalRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { foreignTotalLabel, foreignTotalValue }
            };
            // Hides the whole foreign-currency row when no exchange rate applies.
            foreignTotalRow.SetBinding(VisualElement.IsVisibleProperty, "ShowExchangeRate");

            var divider = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 85,
                HorizontalOptions = LayoutOptions.End,
                Color = Color.Silver
            };
            // The divider shares the row's visibility flag, so it disappears together with the
            // foreign total.
            divider.SetBinding(VisualElement.IsVisibleProperty, "ShowExchangeRate");

            var dividerRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { divider }
            };

            var totalLabel = new Label { FontSize = 12, TextColor = Color.Green };
            // The base row takes its caption from CurrencyCode, not the selected currency, so it
            // keeps labelling the base amount.
            totalLabel.SetBinding(Label.TextProperty, new Binding("CurrencyCode", stringFormat: "Total Amount ({0}):"));

            var totalBehavior = new DecimalFormatBehavior();
            totalBehavior.SetBinding(DecimalFormatBehavior.TextProperty,
                new Binding("CustomerRefund.TotalAmount", BindingMode.TwoWay, (IValueConverter)decimalConverter));
            var totalValue = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.End, TextColor = Color.Black };
            totalValue.Behaviors.Add(totalBehavior);

            var totalRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { totalLabel, totalValue }
            };

            var totalsStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { foreignTotalRow, dividerRow, totalRow }
            };
            // Places the stack in the only cell of the single star-sized row and column below.
            Grid.SetRow(totalsStack, 0);
            Grid.SetColumn(totalsStack, 0);

            var innerGrid = new Grid
            {
                Padding = new Thickness(10, 10, 10, 10),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            innerGrid.Children.Add(totalsStack);

            var frame = new Frame
            {
                Margin = new Thickness(1),
                Padding = new Thickness(1),
                CornerRadius = 2,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = innerGrid
            };

            // The grey background and 13-unit top margin surround the framed totals.
            var outerGrid = new Grid
            {
                BackgroundColor = Color.FromRgb(240, 240, 240),
                Margin = new Thickness(0, 13, 0, 0)
            };
            outerGrid.Children.Add(frame);

            return new ViewCell { View = outerGrid };
        }
    }
}
