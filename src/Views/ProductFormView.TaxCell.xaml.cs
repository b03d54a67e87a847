/*
 * Builds the data template for the product form's list of applied taxes, where each cell shows a
 * tax's abbreviation, its rate as a percentage and what it is applied on, all on one horizontal
 * line. The line sits inside nested grids, a frame and a light grey container. Styles and the
 * converter are looked up by key, first in the page's resources and then in the application's.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class ProductFormView : ContentPage
    {
        /// <summary>
        /// The factory lambda runs each time the list creates a cell, so every cell gets its own
        /// labels and layouts, and the resource lookups happen then rather than when the template
        /// is built.
        /// </summary>
        private DataTemplate CreateAppliedTaxTemplate()
        {
            return new DataTemplate(() =>
            {
                // If "TaxLableFont" is found in neither resource set, the lookup returns null, the
                // cast yields a null style and the label keeps its default look.
                var abbreviationLabel = new Label
                {
                    Style = (Style)FindStaticResource("TaxLableFont")
                };
                // Binding paths are relative to the item bound to the cell, so that item must
                // expose Tax.Abbreviation, Tax.Rate and AppliedOn.
                abbreviationLabel.SetBinding(Label.TextProperty, new Binding("Tax.Abbreviation"));

                var rateLabel = new Label
                {
                    Style = (Style)FindStaticResource("TaxLableFont")
                };
                // The "#,0.##" format keeps up to two decimals and always prints a digit, so a 0%
                // rate shows as "(0%) -" and 7.5 shows as 7.5.
                rateLabel.SetBinding(Label.TextProperty, new Binding("Tax.Rate", stringFormat: "({0:#,0.##}%) -"));

                var appliedOnLabel = new Label
                {
                    Style = (Style)FindStaticResource("TaxLableFont")
                };
                // The converter runs before the string format, so the converted text of AppliedOn
                // is what fills "On {0}".
                appliedOnLabel.SetBinding(Label.TextProperty, new Binding("AppliedOn",
                    converter: (IValueConverter)FindStaticResource("EnumDescriptionConverter"),
                    stringFormat: "On {0}"));

                var taxLine = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                taxLine.Children.Add(abbreviationLabel);
                taxLine.Children.Add(rateLabel);
                taxLine.Children.Add(appliedOnLabel);

                var content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Row and column 0 are the defaults anyway, which places content in rowGrid's
                // single star-sized row.
                Grid.SetRow(content, 0);
                Grid.SetColumn(content, 0);
                content.Children.Add(taxLine);

                var rowGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(rowGrid, 0);
                Grid.SetColumn(rowGrid, 0);
                rowGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                rowGrid.Children.Add(content);

                var columnGrid = new Grid
                {
                    RowSpacing = 0
                };
                columnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                columnGrid.Children.Add(rowGrid);

                var grid = new Grid
                {
                    StyleId = "grid",
                    Padding = new Thickness(10, 10, 10, 10),
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.Children.Add(columnGrid);

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1, 10, 1, 1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White,
                    Content = grid
                };

                var container = new Grid
                {
                    Padding = new Thickness(2),
                    BackgroundColor = Color.FromRgb(240, 240, 240)
                };
                container.Children.Add(frame);

                return new ViewCell { View = container };
            });
        }

        /// <summary>
        /// Page-level resources win over application-level ones with the same key, and null comes
        /// back when neither set has the key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
