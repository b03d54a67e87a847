/*
 * Builds in code a ViewCell for one sale order line, with each control bound by property name to
 * the cell's binding context: product, description, quantity, price, discount, tax, net amount,
 * tax rate, error flag and border color. Styles and converters are fetched by key through
 * FindItemResource, which looks in the page's resources and then the application's.
 * CreateItemCaption makes the green captions above the quantity, price and discount values. The
 * layout is a two-column grid split 70/30, wrapped in a frame and then an outer grid.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Extensions;
using LorroTix.ViewModels;
using LorroTix.Behaviors;

namespace LorroTix.Views
{
    public partial class SaleOrderFormView : ContentPage
    {
        private ViewCell CreateOrderItemCell()
        {
            // These are fetched again on every call; a missing key gives null, so the style is
            // simply not applied, or the binding passes the value through unconverted.
            var headingFont = FindItemResource<Style>("HeadingLableFont");
            var lableFont = FindItemResource<Style>("LableFont");
            var decimalConverter = FindItemResource<IValueConverter>("DecimalConverter");
            var decimalExistConverter = FindItemResource<IValueConverter>("IfDecimalValueExistConverter");

            // Left column: product, description and amounts
            var productName = new Label { LineBreakMode = LineBreakMode.WordWrap, Style = headingFont };
            productName.SetBinding(Label.TextProperty, "Product.Name");
            var productStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            productStack.Children.Add(productName);

            var description = new Label { StyleId = "description" };
            // Both visibility and text come from Description, so the label is shown or hidden
            // according to the converter's result for that same value.
            description.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: FindItemResource<IValueConverter>("StringNullOrEmptyBoolConverter")));
            description.LineBreakMode = LineBreakMode.WordWrap;
            description.Style = lableFont;
            description.SetBinding(Label.TextProperty, "Description");
            var descriptionStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            descriptionStack.Children.Add(description);

            var quantityValue = new Label { LineBreakMode = LineBreakMode.NoWrap, Style = lableFont };
            // The format gives a thousands separator and two decimals when MyQuantity is numeric,
            // e.g. 1234.5 shows as "1,234.50" and 0 as "0.00".
            quantityValue.SetBinding(Label.TextProperty, new Binding("MyQuantity", stringFormat: "{0:#,0.00}"));
            var quantityStack = new StackLayout { Orientation = StackOrientation.Vertical };
            quantityStack.Children.Add(CreateItemCaption("Qty", lableFont));
            quantityStack.Children.Add(quantityValue);

            var priceValue = new Label { LineBreakMode = LineBreakMode.NoWrap, Style = lableFont };
            // Text is not bound on this label; the price reaches the label only through the
            // attached behavior's TextProperty, after the decimal converter has run.
            var priceBehavior = new DecimalFormatBehavior();
            priceBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("Price", converter: decimalConverter));
            priceValue.Behaviors.Add(priceBehavior);
            var priceStack = new StackLayout { Orientation = StackOrientation.Vertical };
            priceStack.Children.Add(CreateItemCaption("Price", lableFont));
            priceStack.Children.Add(priceValue);

            var discountValue = new Label { LineBreakMode = LineBreakMode.NoWrap, Style = lableFont };
            discountValue.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: decimalConverter));
            var discountStack = new StackLayout { Orientation = StackOrientation.Vertical };
            discountStack.Children.Add(CreateItemCaption("Disc", lableFont));
            discountStack.Children.Add(discountValue);

            var taxCaption = new Label();
            // The caption and its value use the same TaxAmount binding and converter, so they
            // always appear or disappear together.
            taxCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: decimalExistConverter));
            taxCaption.LineBreakMode = LineBreakMode.NoWrap;
            taxCaption.Style = lableFont;
            taxCaption.Text = "Tax Amount";
            taxCaption.TextColor = Color.Green;
            var taxValue = new Label();
            taxValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: decimalExistConverter));
            taxValue.LineBreakMode = LineBreakMode.NoWrap;
            taxValue.Style = lableFont;
            // The converter runs before the string format, so a converted value of 12.5 shows as
            // "12.50"; if the converter returns a string, the format leaves it unchanged.
            taxValue.SetBinding(Label.TextProperty, new Binding("TaxAmount", BindingMode.TwoWay, decimalConverter, stringFormat: "{0:0.00}"));
            var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
            taxStack.Children.Add(taxCaption);
            taxStack.Children.Add(taxValue);

            // The 13-unit spacing separates the four caption-over-value columns.
            var amountsStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 13d };
            amountsStack.Children.Add(quantityStack);
            amountsStack.Children.Add(priceStack);
            amountsStack.Children.Add(discountStack);
            amountsStack.Children.Add(taxStack);

            var detailStack = new StackLayout { Orientation = StackOrientation.Vertical };
            detailStack.Children.Add(productStack);
            detailStack.Children.Add(descriptionStack);
            detailStack.Children.Add(amountsStack);
            // These attached properties place the stack in row 0, column 0 of detailGrid.
            Grid.SetRow(detailStack, 0);
            Grid.SetColumn(detailStack, 0);

            var detailGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            detailGrid.Children.Add(detailStack);
            // Column 0 of columnsGrid, the 70-share column.
            Grid.SetRow(detailGrid, 0);
            Grid.SetColumn(detailGrid, 0);

            // Right column: net amount, tax rate and validation state
            var netAmount = new Label
            {
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = lableFont
            };
            // As with the price, the net amount is shown through the behavior rather than a direct
            // Text binding.
            var netAmountBehavior = new DecimalFormatBehavior();
            netAmountBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("NetAmount", converter: decimalConverter));
            netAmount.Behaviors.Add(netAmountBehavior);
            var netAmountStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            netAmountStack.Children.Add(netAmount);

            var taxRate = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
            // Visibility follows TaxId while the text follows TaxRate, so the rate line is
            // controlled by whether a tax is set, not by the rate itself.
            taxRate.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxId", converter: FindItemResource<IValueConverter>("ValidObjectConverter")));
            taxRate.Style = lableFont;
            // The percent sign sits outside the format item, so it is literal text and does not
            // scale the value: 7.5 shows as "+7.50% Tax".
            taxRate.SetBinding(Label.TextProperty, new Binding("TaxRate", stringFormat: "+{0:#,0.00}% Tax"));
            taxRate.TextColor = Color.FromHex("#1AA1D6");

            var validationError = new Label();
            // The label text is fixed; only its visibility changes with DisplayError.
            validationError.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
            validationError.Style = lableFont;
            validationError.Text = "Validation Error";
            validationError.TextColor = Color.Red;
            var validationStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal
            };
            validationStack.Children.Add(validationError);

            var totalStack = new StackLayout { Orientation = StackOrientation.Vertical };
            totalStack.Children.Add(netAmountStack);
            totalStack.Children.Add(taxRate);
            totalStack.Children.Add(validationStack);

            var totalGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            // Column 1 of columnsGrid, the 30-share column, with its content kept toward the end
            // edge.
            Grid.SetRow(totalGrid, 0);
            Grid.SetColumn(totalGrid, 1);
            totalGrid.Children.Add(totalStack);

            var columnsGrid = new Grid { RowSpacing = 0d };
            // Star widths split the space left after column spacing in proportion, e.g. 100 units
            // of width give 70 to the details and 30 to the totals.
            columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
            columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
            columnsGrid.Children.Add(detailGrid);
            columnsGrid.Children.Add(totalGrid);

            var grid = new Grid
            {
                StyleId = "grid",
                Padding = new Thickness(10d, 10d, 10d, 10d),
                RowSpacing = 0d
            };
            // A single star row lets columnsGrid fill the padded grid.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(columnsGrid);

            var frame = new Frame
            {
                StyleId = "frame",
                Margin = new Thickness(1d, 10d, 1d, 1d),
                Padding = new Thickness(1d),
                CornerRadius = 2f,
                HasShadow = Device.RuntimePlatform != Device.macOS
            };
            // The outline color follows each item's BorderColor, so a row's border can change when
            // that property changes.
            frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.TwoWay));
            frame.Content = grid;

            var container = new Grid
            {
                Margin = new Thickness(0d, 0d, 0d, 0d),
                Padding = new Thickness(2d),
                BackgroundColor = Color.Transparent
            };
            container.Children.Add(frame);

            // Every call builds a new control tree, so no controls or behaviors are shared between
            // cells.
            return new ViewCell { View = container };
        }

        /// <summary>
        /// Static because it uses only its arguments; captions never wrap and are always green,
        /// whatever the style sets for text color.
        /// </summary>
        private static Label CreateItemCaption(string text, Style style)
        {
            return new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = style,
                Text = text,
                TextColor = Color.Green
            };
        }

        /// <summary>
        /// Page resources are searched first, so a page-level key hides an application-level key of
        /// the same name; the class constraint is what allows the "as" conversion.
        /// </summary>
        private T FindItemResource<T>(string key) where T : class
        {
            object value;
            // If the page holds the key with a value that is not a T, the result is null and the
            // application resources are not tried.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as T;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as T;
            // Null when neither dictionary has the key, which callers pass on as a null style or
            // converter.
            return null;
        }
    }
}
