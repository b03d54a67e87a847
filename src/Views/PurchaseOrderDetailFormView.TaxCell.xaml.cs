/*
 * Builds a list cell in code that shows one tax line as a row of three labels: abbreviation, rate
 * and what it is applied on. The labels sit in a stack inside nested grids inside a framed card.
 * Styles and the converter come from FindResource, which checks the page's resources before the
 * application's. Bindings name no source, so they resolve against whatever BindingContext the cell
 * receives.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class PurchaseOrderDetailFormView : ContentPage
    {
        /// <summary>
        /// Each call builds a fresh cell. Containers are created outermost first, but children are
        /// attached innermost first, and the finished tree is set as cell.View last.
        /// </summary>
        private ViewCell LoadDataTemplate()
        {
            var cell = new ViewCell();

            var outerGrid = new Grid
            {
                Padding = new Thickness(2),
                BackgroundColor = Color.FromRgb(240, 240, 240)
            };

            // The shadow is on only for Android, iOS and UWP; every other platform gets a flat
            // frame.
            var frame = new Frame
            {
                StyleId = "frame",
                Margin = new Thickness(1, 10, 1, 1),
                Padding = new Thickness(1),
                CornerRadius = 2f,
                HasShadow = Device.RuntimePlatform == Device.Android
                    || Device.RuntimePlatform == Device.iOS
                    || Device.RuntimePlatform == Device.UWP,
                OutlineColor = Color.White
            };

            var grid = new Grid
            {
                StyleId = "grid",
                Padding = new Thickness(10, 10, 10, 10),
                RowSpacing = 0
            };
            // A single star row lets the inner grid take the full height of the padded area.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var innerGrid = new Grid { RowSpacing = 0 };
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var contentGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(contentGrid, 0);
            Grid.SetColumn(contentGrid, 0);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(contentStack, 0);
            Grid.SetColumn(contentStack, 0);

            var taxStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            // If the key is in neither dictionary, the application lookup throws; a resource of
            // the wrong type fails the cast.
            var abbreviationLabel = new Label { Style = (Style)FindResource("TaxLableFont") };
            abbreviationLabel.SetBinding(Label.TextProperty, new Binding("Tax.Abbreviation"));
            taxStack.Children.Add(abbreviationLabel);

            var rateLabel = new Label { Style = (Style)FindResource("TaxLableFont") };
            // The "#,0.##" format always prints a digit, so a 0% tax shows as "(0%) -"; a rate of
            // 1234.5 shows as "(1,234.5%) -", keeping up to two decimals.
            rateLabel.SetBinding(Label.TextProperty, new Binding("Tax.Rate", stringFormat: "({0:#,0.##}%) -"));
            taxStack.Children.Add(rateLabel);

            var appliedOnLabel = new Label { Style = (Style)FindResource("TaxLableFont") };
            // The converter runs first and the format is applied to its result, so a converted
            // value X displays as "On X".
            appliedOnLabel.SetBinding(Label.TextProperty, new Binding("AppliedOn",
                converter: (IValueConverter)FindResource("EnumDescriptionConverter"),
                stringFormat: "On {0}"));
            taxStack.Children.Add(appliedOnLabel);

            contentStack.Children.Add(taxStack);
            contentGrid.Children.Add(contentStack);
            innerGrid.Children.Add(contentGrid);
            grid.Children.Add(innerGrid);
            frame.Content = grid;
            outerGrid.Children.Add(frame);
            cell.View = outerGrid;

            // The name scope lets FindByName on the cell return the frame and grid under the same
            // strings used as their StyleId.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("frame", frame);
            ((INameScope)nameScope).RegisterName("grid", grid);

            return cell;
        }

        private object FindResource(string key)
        {
            // Page-level keys shadow application keys with the same name; a null page dictionary
            // goes straight to the application.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
