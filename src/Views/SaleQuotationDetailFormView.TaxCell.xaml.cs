/*
 * Builds in code the list-item template that shows one applied tax per row, and resolves the
 * styles and converter it uses. Each cell puts the tax abbreviation, its rate and what it is
 * applied on side by side in one horizontal row. That row sits in nested grids inside a framed
 * card on a light grey backing. Resources are looked up on the page first and then on the
 * application, so page entries override app-wide ones.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class SaleQuotationDetailFormView : ContentPage
    {
        private DataTemplate CreateAppliedTaxTemplate()
        {
            // The factory runs once for each cell the list creates, so every row gets its own
            // labels, and the bindings resolve against that row's binding context.
            return new DataTemplate(() =>
            {
                var abbreviationLabel = new Label { Style = (Style)LookupResource("TaxLableFont") };
                abbreviationLabel.SetBinding(Label.TextProperty, new Binding("Tax.Abbreviation"));

                var rateLabel = new Label { Style = (Style)LookupResource("TaxLableFont") };
                // Format "#,0.##" keeps up to two decimals and always prints a digit, so a 0% rate
                // shows as "(0%) -"; 1500 shows as "(1,500%) -". The value is used as a percentage
                // directly, not multiplied by 100.
                rateLabel.SetBinding(Label.TextProperty, new Binding("Tax.Rate", stringFormat: "({0:#,0.##}%) -"));

                var appliedOnLabel = new Label { Style = (Style)LookupResource("TaxLableFont") };
                // The converter runs before the string format, so "On {0}" wraps the converted
                // text rather than the raw AppliedOn value.
                appliedOnLabel.SetBinding(Label.TextProperty, new Binding(
                    "AppliedOn",
                    converter: (IValueConverter)LookupResource("EnumDescriptionConverter"),
                    stringFormat: "On {0}"));

                var labelRow = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                labelRow.Children.Add(abbreviationLabel);
                labelRow.Children.Add(rateLabel);
                labelRow.Children.Add(appliedOnLabel);

                var contentStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Row and column 0 match the defaults and place the stack in the single star row
                // of centerGrid.
                Grid.SetRow(contentStack, 0);
                Grid.SetColumn(contentStack, 0);
                contentStack.Children.Add(labelRow);

                // Center vertical options keep the label row vertically centred when the cell is
                // taller than its content.
                var centerGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(centerGrid, 0);
                Grid.SetColumn(centerGrid, 0);
                centerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                centerGrid.Children.Add(contentStack);

                var columnGrid = new Grid { RowSpacing = 0 };
                columnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                columnGrid.Children.Add(centerGrid);

                var grid = new Grid
                {
                    StyleId = "grid",
                    Padding = new Thickness(10, 10, 10, 10),
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.Children.Add(columnGrid);

                // HasShadow is true only on Android, iOS and UWP, so on any other platform the
                // frame has no shadow.
                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1, 10, 1, 1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android
                        || Device.RuntimePlatform == Device.iOS
                        || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White,
                    Content = grid
                };

                var outerGrid = new Grid
                {
                    Padding = new Thickness(2),
                    BackgroundColor = new Color(0.9411764740943909, 0.9411764740943909, 0.9411764740943909, 1)
                };
                outerGrid.Children.Add(frame);

                var cell = new ViewCell { View = outerGrid };
                // Registering "frame" and "grid" in the cell's own name scope lets FindByName on
                // the cell return these views.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                nameScope.RegisterName("frame", frame);
                nameScope.RegisterName("grid", grid);

                return cell;
            });
        }

        private object LookupResource(string key)
        {
            // The page dictionary is used only when it holds the key. Otherwise the application
            // dictionary's indexer is used, which throws when the key is missing there too.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
