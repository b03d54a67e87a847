/*
 * Builds the list cell for a sale quotation line in code and binds its labels to the line's
 * properties. The left column shows the product name, description, quantity, price, discount and
 * tax amount. The right column shows the net amount, the tax rate and a validation flag.
 * FindResource supplies every style and converter, checking the page's resources before the
 * application's. No binding sets a source, so all of them resolve against whatever BindingContext
 * the returned cell is given.
 */
using LorroTix.Behaviors;
using LorroTix.Extensions;
using LorroTix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class SaleQuotationFormView : ContentPage
    {
        /// <summary>
        /// Page resources win over application resources when both define a key. If neither defines
        /// it, the application indexer throws, so a misspelt key fails when the cell is built, not
        /// when it renders. Callers cast the result, so a resource of the wrong type throws
        /// InvalidCastException.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Makes the fixed green captions shown above each amount. NoWrap keeps a caption such as
        /// "Tax Amount" on one line inside the narrow amount stacks.
        /// </summary>
        private Label CreateCaptionLabel(string text)
        {
            return new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = (Style)FindResource("LableFont"),
                Text = text,
                TextColor = Color.Green
            };
        }

        /// <summary>
        /// Each call creates a new, unshared control tree, so every row gets its own labels and
        /// behaviors. The nesting is a root grid, then a frame, then a padded grid, then a
        /// two-column content grid.
        /// </summary>
        private ViewCell LoadItemTemplate()
        {
            var cell = new ViewCell();

            var rootGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(2),
                BackgroundColor = Color.Transparent
            };

            var frame = new Frame
            {
                StyleId = "frame",
                Margin = new Thickness(1, 10, 1, 1),
                Padding = new Thickness(1),
                CornerRadius = 2f
            };
            // Only Android, iOS and UWP get a frame shadow; any other runtime platform gets none.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                case Device.iOS:
                case Device.UWP:
                    frame.HasShadow = true;
                    break;
                default:
                    frame.HasShadow = false;
                    break;
            }
            // IsEnabled is bound two-way on the frame, the inner grid and the detail grid, so all
            // three follow the item's IsEnabled value. The frame's outline colour comes from
            // BorderColor.
            frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
            frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.TwoWay));

            var grid = new Grid
            {
                StyleId = "grid",
                Padding = new Thickness(10, 10, 10, 10),
                RowSpacing = 0
            };
            grid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var contentGrid = new Grid { RowSpacing = 0 };
            // Star weights 70 and 30 split the width left after column spacing. For example, 200
            // units becomes 140 for details and 60 for totals.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

            // Left column: product, description and amounts
            var detailGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            // The grid position is set as attached properties before the child is added, which
            // places the detail block in row 0, column 0.
            Grid.SetRow(detailGrid, 0);
            Grid.SetColumn(detailGrid, 0);
            detailGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var detailStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(detailStack, 0);
            Grid.SetColumn(detailStack, 0);

            var productStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var productLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                Style = (Style)FindResource("HeadingLableFont")
            };
            productLabel.SetBinding(Label.TextProperty, new Binding("Product.Name"));
            productStack.Children.Add(productLabel);
            detailStack.Children.Add(productStack);

            var descriptionStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var description = new Label
            {
                StyleId = "description",
                LineBreakMode = LineBreakMode.WordWrap,
                Style = (Style)FindResource("LableFont")
            };
            // Visibility is derived from Description through the converter looked up by key, so
            // the label's visibility and its text follow the same property.
            description.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")));
            description.SetBinding(Label.TextProperty, new Binding("Description"));
            descriptionStack.Children.Add(description);
            detailStack.Children.Add(descriptionStack);

            var amountsStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 13 };

            var quantityStack = new StackLayout { Orientation = StackOrientation.Vertical };
            quantityStack.Children.Add(CreateCaptionLabel("Qty"));
            var quantityLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = (Style)FindResource("LableFont")
            };
            // "#,0.00" groups thousands and forces two decimals, so 1234.5 shows as "1,234.50" and
            // 0 as "0.00". Separators follow the current culture.
            quantityLabel.SetBinding(Label.TextProperty, new Binding("MyQuantity", stringFormat: "{0:#,0.00}"));
            quantityStack.Children.Add(quantityLabel);
            amountsStack.Children.Add(quantityStack);

            var priceStack = new StackLayout { Orientation = StackOrientation.Vertical };
            priceStack.Children.Add(CreateCaptionLabel("Price"));
            var priceLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = (Style)FindResource("LableFont")
            };
            // The price label's Text is not bound directly. The attached DecimalFormatBehavior
            // receives Price through DecimalConverter, and what the label shows depends on that
            // behavior.
            var priceBehavior = new DecimalFormatBehavior();
            priceBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("Price", converter: (IValueConverter)FindResource("DecimalConverter")));
            priceLabel.Behaviors.Add(priceBehavior);
            priceStack.Children.Add(priceLabel);
            amountsStack.Children.Add(priceStack);

            var discountStack = new StackLayout { Orientation = StackOrientation.Vertical };
            discountStack.Children.Add(CreateCaptionLabel("Disc"));
            var discountLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = (Style)FindResource("LableFont")
            };
            // The discount is bound straight to Text through DecimalConverter, with no string
            // format, unlike price and net amount, which go through the behavior.
            discountLabel.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: (IValueConverter)FindResource("DecimalConverter")));
            discountStack.Children.Add(discountLabel);
            amountsStack.Children.Add(discountStack);

            var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
            var taxCaption = CreateCaptionLabel("Tax Amount");
            // The caption and the value use the same converter on TaxAmount, so both hide
            // together. Changing only one of them would leave a caption without a value or a value
            // without a caption.
            taxCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
            taxStack.Children.Add(taxCaption);
            var taxLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = (Style)FindResource("LableFont")
            };
            taxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
            // Converter then format: StringFormat applies to DecimalConverter's output on the way
            // to the label. A numeric 3.5 would show as "3.50".
            taxLabel.SetBinding(Label.TextProperty, new Binding("TaxAmount", BindingMode.TwoWay, (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0.00}"));
            taxStack.Children.Add(taxLabel);
            amountsStack.Children.Add(taxStack);

            detailStack.Children.Add(amountsStack);
            detailGrid.Children.Add(detailStack);
            contentGrid.Children.Add(detailGrid);

            // Right column: net amount, tax rate and validation state
            var totalGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(totalGrid, 0);
            Grid.SetColumn(totalGrid, 1);

            var totalStack = new StackLayout { Orientation = StackOrientation.Vertical };

            // The StackLayoutEnd style comes from resources; the right-hand alignment of the net
            // amount depends on it.
            var netAmountStack = new StackLayout { Style = (Style)FindResource("StackLayoutEnd") };
            var netAmountLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = (Style)FindResource("LableFont")
            };
            // Same pattern as price: the net amount reaches the bold label only through the
            // DecimalFormatBehavior, not through a direct Text binding.
            var netAmountBehavior = new DecimalFormatBehavior();
            netAmountBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("NetAmount", converter: (IValueConverter)FindResource("DecimalConverter")));
            netAmountLabel.Behaviors.Add(netAmountBehavior);
            netAmountStack.Children.Add(netAmountLabel);
            totalStack.Children.Add(netAmountStack);

            var taxRateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = (Style)FindResource("LableFont"),
                TextColor = Color.FromRgb(26, 161, 214)
            };
            // Visibility depends on TaxId through ValidObjectConverter, while the text reads
            // Tax.Rate. A rate of 12.5 shows as "+12.50% Tax".
            taxRateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxId", converter: (IValueConverter)FindResource("ValidObjectConverter")));
            taxRateLabel.SetBinding(Label.TextProperty, new Binding("Tax.Rate", stringFormat: "+{0:#,0.00}% Tax"));
            totalStack.Children.Add(taxRateLabel);

            var errorStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var errorLabel = new Label
            {
                Style = (Style)FindResource("LableFont"),
                Text = "Validation Error",
                TextColor = Color.Red
            };
            // The message text is fixed; only its visibility comes from the item's DisplayError,
            // bound two-way.
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
            errorStack.Children.Add(errorLabel);
            totalStack.Children.Add(errorStack);

            totalGrid.Children.Add(totalStack);
            contentGrid.Children.Add(totalGrid);

            // Assembly runs inside out: content grid into grid, grid into frame, frame into root
            // grid, and the root grid becomes the cell's view.
            grid.Children.Add(contentGrid);
            frame.Content = grid;
            rootGrid.Children.Add(frame);
            cell.View = rootGrid;
            return cell;
        }
    }
}
