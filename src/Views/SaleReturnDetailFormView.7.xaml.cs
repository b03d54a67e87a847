/*
 * Defines the code-behind for a sale return detail page. The constructor loads the compiled XAML.
 * A private factory builds a DataTemplate for showing one tax per bound item, using its
 * Tax.Abbreviation, Tax.Rate and AppliedOn values. Styles and the converter are fetched by key
 * through a helper that searches page resources before application resources. Each cell wraps its
 * labels in nested grids, a frame and a light gray outer grid.
 */
namespace LorroTix.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ViewModels;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnDetailFormView : ContentPage
    {
        public SaleReturnDetailFormView()
        {
            // Loads the XAML-declared elements and page resources, which GetResource searches
            // first.
            InitializeComponent();
        }

        private DataTemplate CreateTaxItemTemplate()
        {
            // The lambda runs for each cell created, so every item gets its own labels, bound
            // against that item as binding context.
            return new DataTemplate(() =>
            {
                // If the key is missing or holds no Style, GetResource returns null and the label
                // falls back to the default appearance.
                var abbreviationLabel = new Label
                {
                    Style = GetResource<Style>("TaxLableFont")
                };
                abbreviationLabel.SetBinding(Label.TextProperty, new Binding("Tax.Abbreviation"));

                var rateLabel = new Label
                {
                    Style = GetResource<Style>("TaxLableFont")
                };
                // The format "#,0.##" adds group separators and keeps up to two decimals, so a
                // rate of 12.5 shows as "(12.5%) -" and a rate of 0 shows as "(0%) -".
                rateLabel.SetBinding(Label.TextProperty, new Binding("Tax.Rate", stringFormat: "({0:#,0.##}%) -"));

                var appliedOnLabel = new Label
                {
                    Style = GetResource<Style>("TaxLableFont")
                };
                // AppliedOn goes through the resource converter before formatting; if no converter
                // is found, the raw value's text is shown after "On ".
                appliedOnLabel.SetBinding(Label.TextProperty, new Binding(
                    "AppliedOn",
                    converter: GetResource<IValueConverter>("EnumDescriptionConverter"),
                    stringFormat: "On {0}"));

                // Labels are added in the order abbreviation, rate, applied-on, so a line reads
                // like the abbreviation, then "(12.5%) -", then "On …".
                var taxLine = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                taxLine.Children.Add(abbreviationLabel);
                taxLine.Children.Add(rateLabel);
                taxLine.Children.Add(appliedOnLabel);

                var contentStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // These attached values place contentStack in row 0, column 0 of rowGrid.
                Grid.SetRow(contentStack, 0);
                Grid.SetColumn(contentStack, 0);
                contentStack.Children.Add(taxLine);

                var rowGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(rowGrid, 0);
                Grid.SetColumn(rowGrid, 0);
                // A single star row lets the content take the full height of rowGrid.
                rowGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                rowGrid.Children.Add(contentStack);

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
                    HasShadow = Device.RuntimePlatform == Device.Android
                        || Device.RuntimePlatform == Device.iOS
                        || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White,
                    Content = grid
                };

                // The 2-unit padding lets the gray background show as a border around the frame.
                var outerGrid = new Grid
                {
                    Padding = new Thickness(2),
                    BackgroundColor = Color.FromRgb(240, 240, 240)
                };
                outerGrid.Children.Add(frame);

                return new ViewCell { View = outerGrid };
            });
        }

        private T GetResource<T>(string key) where T : class
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                // A value of the wrong type yields null instead of throwing, and the application
                // resources are not tried once the page has the key.
                return value as T;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as T;
            }

            // Reached only when neither dictionary holds the key.
            return null;
        }
    }
}
