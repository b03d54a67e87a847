/*
 * Builds in code a list cell that shows one sale invoice line item. The cell is a framed card
 * holding a two-column grid: the left column has the product name, description, and quantity,
 * price, discount and tax; the right column has the net amount, tax rate and a validation error
 * flag; a second row spanning both columns holds the serial number. Every value comes from a
 * binding, so the cell only shows data once a BindingContext is set. Styles and converters are
 * looked up by key through GetItemTemplateResource, which searches the page's resources before the
 * application's.
 */
using LorroTix.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class SaleInvoiceFormView : ContentPage
    {
        /// <summary>
        /// Each call returns a new ViewCell with its own element tree, name scope and bindings, so
        /// no element is shared between rows. None of the bindings has an explicit Source. Paths
        /// such as Product.Name, Price and TaxAmount therefore resolve against whatever
        /// BindingContext the cell receives.
        /// </summary>
        private object LoadSaleInvoiceItemTemplate()
        {
            var cell = new ViewCell();
            // The name scope is attached to the cell itself. Names registered below can then be
            // found within this one cell, and each new cell starts with an empty scope.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);

            // Adds the element to the cell's name scope. It also sets StyleId to the same name,
            // but only when StyleId is still null, so a StyleId assigned earlier is kept.
            void RegisterName(Element element, string name)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            // These resources are fetched once per cell and reused by several labels. A missing
            // key returns null, which these casts pass through: a label then gets a null Style, or
            // a binding gets a null converter and uses the raw value.
            var labelStyle = (Style)GetItemTemplateResource("LableFont");
            var decimalConverter = (IValueConverter)GetItemTemplateResource("DecimalConverter");
            var stringNullOrEmptyConverter = (IValueConverter)GetItemTemplateResource("StringNullOrEmptyBoolConverter");
            var decimalValueExistConverter = (IValueConverter)GetItemTemplateResource("IfDecimalValueExistConverter");

            // Captions share the non-wrapping label style and are green, which sets them apart
            // from the bound values under them.
            Label CreateCaption(string text)
            {
                return new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = labelStyle,
                    Text = text,
                    TextColor = Color.Green
                };
            }

            var cellGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(2),
                BackgroundColor = Color.Transparent
            };

            var frame = new Frame
            {
                Margin = new Thickness(1, 6, 1, 1),
                Padding = new Thickness(1),
                CornerRadius = 2f,
                HasShadow = Device.RuntimePlatform != Device.macOS
            };
            // The frame outline follows the bound BorderColor, so the item can change its card
            // border, for example to mark a selection or state.
            frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.TwoWay));
            RegisterName(frame, "frame");

            var grid = new Grid
            {
                Padding = new Thickness(10, 10, 10, 10),
                RowSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RegisterName(grid, "grid");

            var contentGrid = new Grid { RowSpacing = 0 };
            // The star widths split the row 70:30. For example, 300 units of width give 210 to the
            // details column and 90 to the totals column.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

            // Left column: product, description and amounts
            var detailsGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(detailsGrid, 0);
            Grid.SetColumn(detailsGrid, 0);
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var detailsStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(detailsStack, 0);
            Grid.SetColumn(detailsStack, 0);

            var productNameStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var productNameLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                Style = (Style)GetItemTemplateResource("HeadingLableFont")
            };
            productNameLabel.SetBinding(Label.TextProperty, "Product.Name");
            productNameStack.Children.Add(productNameLabel);
            detailsStack.Children.Add(productNameStack);

            var descriptionStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var description = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                Style = labelStyle
            };
            // Visibility is computed from Description by the converter resource, so the label can
            // collapse instead of leaving an empty line.
            description.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: stringNullOrEmptyConverter));
            description.SetBinding(Label.TextProperty, "Description");
            RegisterName(description, "description");
            descriptionStack.Children.Add(description);
            detailsStack.Children.Add(descriptionStack);

            var amountsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 13
            };

            var quantityStack = new StackLayout { Orientation = StackOrientation.Vertical };
            quantityStack.Children.Add(CreateCaption("Qty"));
            var quantityLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = labelStyle
            };
            // With comma grouping and a dot decimal, 1234.5 is shown as "1,234.50" and 0 as
            // "0.00".
            quantityLabel.SetBinding(Label.TextProperty, new Binding("MyQuantity", stringFormat: "{0:#,0.00}"));
            quantityStack.Children.Add(quantityLabel);
            amountsStack.Children.Add(quantityStack);

            var priceStack = new StackLayout { Orientation = StackOrientation.Vertical };
            priceStack.Children.Add(CreateCaption("Price"));
            var priceLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = labelStyle
            };
            // The label's Text is not bound here. The converted Price goes to the behavior's Text
            // property, and the behavior attached to the label handles the display.
            var priceFormat = new DecimalFormatBehavior();
            priceFormat.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("Price", converter: decimalConverter));
            priceLabel.Behaviors.Add(priceFormat);
            priceStack.Children.Add(priceLabel);
            amountsStack.Children.Add(priceStack);

            var discountStack = new StackLayout { Orientation = StackOrientation.Vertical };
            discountStack.Children.Add(CreateCaption("Disc"));
            var discountLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = labelStyle
            };
            // Unlike price and net amount, the discount is bound straight to Text through the
            // converter, with no format behavior.
            discountLabel.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: decimalConverter));
            discountStack.Children.Add(discountLabel);
            amountsStack.Children.Add(discountStack);

            var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
            var taxCaption = CreateCaption("Tax Amount");
            // The caption and the value below carry the same visibility binding on TaxAmount, so
            // they appear and disappear together.
            taxCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: decimalValueExistConverter));
            taxStack.Children.Add(taxCaption);
            var taxLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = labelStyle
            };
            taxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: decimalValueExistConverter));
            // In a Xamarin.Forms binding the converter runs first and StringFormat is applied to
            // its result. A numeric 7.5 becomes "7.50", while a converter result that is already a
            // string passes through the format unchanged.
            taxLabel.SetBinding(Label.TextProperty, new Binding("TaxAmount", BindingMode.TwoWay, decimalConverter, null, "{0:0.00}"));
            taxStack.Children.Add(taxLabel);
            amountsStack.Children.Add(taxStack);

            detailsStack.Children.Add(amountsStack);
            detailsGrid.Children.Add(detailsStack);
            contentGrid.Children.Add(detailsGrid);

            // Right column: net amount, tax rate and validation state
            var totalsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            // Column 1 is the 30% column. EndAndExpand pushes the totals to the right edge of the
            // card.
            Grid.SetRow(totalsGrid, 0);
            Grid.SetColumn(totalsGrid, 1);

            var totalsStack = new StackLayout { Orientation = StackOrientation.Vertical };

            var netAmountStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var netAmountLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = labelStyle
            };
            // The net amount uses the same behavior-driven formatting as the price, in bold.
            var netAmountFormat = new DecimalFormatBehavior();
            netAmountFormat.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("NetAmount", converter: decimalConverter));
            netAmountLabel.Behaviors.Add(netAmountFormat);
            netAmountStack.Children.Add(netAmountLabel);
            totalsStack.Children.Add(netAmountStack);

            var taxRateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = labelStyle,
                TextColor = new Color(0.10196078568696976, 0.6313725709915161, 0.8392156958580017, 1.0)
            };
            // Visibility depends on TaxId through the ValidObjectConverter resource, while the
            // text comes from TaxRate. For example, a rate of 5 displays as "+5.00% Tax".
            taxRateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxId", converter: (IValueConverter)GetItemTemplateResource("ValidObjectConverter")));
            taxRateLabel.SetBinding(Label.TextProperty, new Binding("TaxRate", stringFormat: "+{0:#,0.00}% Tax"));
            totalsStack.Children.Add(taxRateLabel);

            var errorStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal
            };
            var errorLabel = new Label
            {
                Style = labelStyle,
                Text = "Validation Error",
                TextColor = Color.Red
            };
            // The text is fixed; only its visibility changes, following the item's DisplayError
            // value.
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
            errorStack.Children.Add(errorLabel);
            totalsStack.Children.Add(errorStack);

            totalsGrid.Children.Add(totalsStack);
            contentGrid.Children.Add(totalsGrid);

            // Second row: serial number
            var serialGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            // contentGrid declares no RowDefinitions, so the Grid supplies the rows that row
            // indexes 0 and 1 refer to. The column span of 2 lets the serial number use the full
            // card width.
            Grid.SetRow(serialGrid, 1);
            Grid.SetColumn(serialGrid, 0);
            Grid.SetColumnSpan(serialGrid, 2);
            serialGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var serialOuterStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(serialOuterStack, 0);
            Grid.SetColumn(serialOuterStack, 0);

            var serialStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var serialNumberLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                Style = labelStyle
            };
            // As with the description, the converter resource decides visibility from
            // SerialNumber, so an item without one takes no extra space.
            serialNumberLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SerialNumber", converter: stringNullOrEmptyConverter));
            serialNumberLabel.SetBinding(Label.TextProperty, "SerialNumber");
            // This element is registered under a different naming pattern from "frame", "grid" and
            // "description". Any lookup by name must use "LblSerialNumber" exactly.
            RegisterName(serialNumberLabel, "LblSerialNumber");
            serialStack.Children.Add(serialNumberLabel);
            serialOuterStack.Children.Add(serialStack);
            serialGrid.Children.Add(serialOuterStack);
            contentGrid.Children.Add(serialGrid);

            // The tree is assembled from the inside out: contentGrid goes into the padded grid,
            // the grid into the frame, the frame into cellGrid, and cellGrid becomes the cell's
            // View.
            grid.Children.Add(contentGrid);
            frame.Content = grid;
            cellGrid.Children.Add(frame);
            cell.View = cellGrid;
            return cell;
        }

        /// <summary>
        /// The page's own Resources are searched first, then Application.Current.Resources, so a
        /// page-level key hides an application-level key of the same name. When neither dictionary
        /// has the key, or there is no current application, the method returns null rather than
        /// throwing.
        /// </summary>
        private object GetItemTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
