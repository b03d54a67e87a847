/*
 * Builds in code the list cell that shows one applied tax as a row of three labels: abbreviation,
 * rate and what it is applied on. Each label is bound to the cell's binding context. The row is
 * nested through a stack and three grids inside a white-outlined frame on a light grey background.
 * Styles and the converter come from GetResource, which checks the page's resources before the
 * application's. A name scope on the cell registers the frame and padded grid by name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class ProductFormView : ContentPage
    {
        private ViewCell CreateTaxItemCell()
        {
            var abbreviationLabel = new Label
            {
                Style = (Style)GetResource("TaxLableFont")
            };
            // Binding paths resolve against the cell's BindingContext, so each list item needs a
            // Tax object with Abbreviation and Rate, plus an AppliedOn value.
            abbreviationLabel.SetBinding(Label.TextProperty, new Binding("Tax.Abbreviation"));

            var rateLabel = new Label
            {
                Style = (Style)GetResource("TaxLableFont")
            };
            // The format "#,0.##" keeps up to two decimals and groups thousands, so a rate of 12.5
            // shows as "(12.5%) -", and a rate of 0 shows as "(0%) -".
            rateLabel.SetBinding(Label.TextProperty, new Binding("Tax.Rate", stringFormat: "({0:#,0.##}%) -"));

            var appliedOnLabel = new Label
            {
                Style = (Style)GetResource("TaxLableFont")
            };
            // The converter turns AppliedOn into text first, and the result is then placed into
            // "On {0}". A missing "EnumDescriptionConverter" key makes GetResource fail when the
            // cell is built.
            appliedOnLabel.SetBinding(Label.TextProperty, new Binding(
                "AppliedOn",
                converter: (IValueConverter)GetResource("EnumDescriptionConverter"),
                stringFormat: "On {0}"));

            var taxLine = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { abbreviationLabel, rateLabel, appliedOnLabel }
            };

            var taxStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { taxLine }
            };
            Grid.SetRow(taxStack, 0);
            Grid.SetColumn(taxStack, 0);

            var innerGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
            };
            Grid.SetRow(innerGrid, 0);
            Grid.SetColumn(innerGrid, 0);
            innerGrid.Children.Add(taxStack);

            var columnGrid = new Grid
            {
                RowSpacing = 0,
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            columnGrid.Children.Add(innerGrid);

            var grid = new Grid
            {
                StyleId = "grid",
                Padding = new Thickness(10, 10, 10, 10),
                RowSpacing = 0,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
            };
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

            var outerGrid = new Grid
            {
                Padding = new Thickness(2),
                BackgroundColor = Color.FromRgb(240, 240, 240)
            };
            outerGrid.Children.Add(frame);

            var cell = new ViewCell
            {
                View = outerGrid
            };

            // The scope is attached to the cell, so each cell built here has its own "frame" and
            // "grid" names. These match the StyleId values set above.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("frame", frame);
            ((INameScope)nameScope).RegisterName("grid", grid);

            return cell;
        }

        private object GetResource(string key)
        {
            // Page resources take precedence. If the page has no dictionary or lacks the key, the
            // application dictionary is used, and its indexer throws when the key is absent there
            // too.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
