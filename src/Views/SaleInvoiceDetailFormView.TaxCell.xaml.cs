/*
 * Builds the per-item template for a list of taxes in code. Each cell shows the tax abbreviation,
 * the rate and what it is applied on in one horizontal line, inside nested grids, a frame and a
 * padded transparent root grid. The label styles and the enum converter are looked up by key,
 * first in the page's resources and then in the application's.
 */
using LorroTix.Behaviors;
using LorroTix.Services;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace LorroTix.Views
{
    public partial class SaleInvoiceDetailFormView : ContentPage
    {
        private DataTemplate CreateTaxItemTemplate()
        {
            // The factory lambda runs once for each cell the list needs, so every item gets its
            // own view tree rather than sharing one set of views that could only have a single
            // parent.
            return new DataTemplate(() => CreateTaxItemCell());
        }

        private Xamarin.Forms.ViewCell CreateTaxItemCell()
        {
            // Abbreviation, rate and applied-on labels share the same looked-up style; if the key
            // is found nowhere, the lookup returns null and the labels get no style.
            var abbreviationLabel = new Label
            {
                Style = (Style)LookupStaticResource("TaxLableFont")
            };
            abbreviationLabel.SetBinding(Label.TextProperty, new Binding("Tax.Abbreviation"));

            var rateLabel = new Label
            {
                Style = (Style)LookupStaticResource("TaxLableFont")
            };
            // Custom format "#,0.##" keeps up to two decimals and adds group separators: a rate
            // of 12.5 shows "(12.5%) -", 1250 shows "(1,250%) -"; a rate of 0 shows "(0%) -".
            rateLabel.SetBinding(Label.TextProperty, new Binding("Tax.Rate", stringFormat: "({0:#,0.##}%) -"));

            var appliedOnLabel = new Label
            {
                Style = (Style)LookupStaticResource("TaxLableFont")
            };
            // The converter turns the AppliedOn value into its description text before the string
            // format wraps it, so the label reads "On " followed by that text. If the converter
            // key is not found, null is passed and the raw value is formatted instead.
            appliedOnLabel.SetBinding(Label.TextProperty, new Binding(
                "AppliedOn",
                converter: (IValueConverter)LookupStaticResource("EnumDescriptionConverter"),
                stringFormat: "On {0}"));

            var taxLineStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            taxLineStack.Children.Add(abbreviationLabel);
            taxLineStack.Children.Add(rateLabel);
            taxLineStack.Children.Add(appliedOnLabel);

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // These attached row and column values only take effect because contentStack is later
            // added to innerGrid, placing it in that grid's single star row.
            Grid.SetRow(contentStack, 0);
            Grid.SetColumn(contentStack, 0);
            contentStack.Children.Add(taxLineStack);

            var innerGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(innerGrid, 0);
            Grid.SetColumn(innerGrid, 0);
            innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            innerGrid.Children.Add(contentStack);

            var columnGrid = new Grid
            {
                RowSpacing = 0
            };
            columnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            columnGrid.Children.Add(innerGrid);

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
                HasShadow = Device.RuntimePlatform != Device.macOS,
                OutlineColor = Color.White,
                Content = grid
            };

            var rootGrid = new Grid
            {
                Padding = new Thickness(2),
                BackgroundColor = Color.Transparent
            };
            rootGrid.Children.Add(frame);

            return new Xamarin.Forms.ViewCell
            {
                View = rootGrid
            };
        }

        private object LookupStaticResource(string key)
        {
            // Looks in the page's own resources first, so a page-level entry wins over an
            // application-level entry with the same key.
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }

            if (Xamarin.Forms.Application.Current != null
                && Xamarin.Forms.Application.Current.Resources != null
                && Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // Returns null when neither dictionary has the key, or when the application or its
            // resources are not available.
            return null;
        }
    }
}
