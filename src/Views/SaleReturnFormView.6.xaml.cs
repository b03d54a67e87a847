/*
 * Builds, in code, the view cell for one sale-return line in a list: product name and description,
 * quantity, price, discount and tax amounts on the left, and net amount, tax rate and a validation
 * error marker on the right, with an optional serial number beneath. Every control binds by
 * property name to whatever item becomes the cell's binding context, so the same layout serves
 * each row. Styles and converters are looked up once per call through FindResource, which checks
 * parentValues before the application resources. RegisterName publishes four controls by name in a
 * name scope that belongs to the new cell only.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using LorroTix.Behaviors;
using LorroTix.Controls;
using LorroTix.Helpers;
using LorroTix.Models;
using LorroTix.ViewModels;
using LorroTix.Services;

namespace LorroTix.Views
{
    public partial class SaleReturnFormView : ContentPage
    {
        private sealed partial class kp
        {
            /// <summary>
            /// Returns a fresh ViewCell on each call, so no control or name scope is shared between
            /// rows; the template engine can call this once per realised row.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // A key found in neither place yields null, and a null cast to Style or
                // IValueConverter stays null; a resource of another type makes the cast throw
                // InvalidCastException.
                var headingStyle = (Style)FindResource("HeadingLableFont");
                var labelStyle = (Style)FindResource("LableFont");
                var stringNullOrEmptyConverter = (IValueConverter)FindResource("StringNullOrEmptyBoolConverter");
                var decimalConverter = (IValueConverter)FindResource("DecimalConverter");
                var decimalExistConverter = (IValueConverter)FindResource("IfDecimalValueExistConverter");
                var validObjectConverter = (IValueConverter)FindResource("ValidObjectConverter");

                var cell = new ViewCell();
                // The name scope is attached to the cell rather than the page, so the same names
                // such as "description" can be registered again in every row without clashing.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);

                var rootGrid = new Grid
                {
                    Padding = new Thickness(2),
                    BackgroundColor = Color.Transparent
                };
                // The root grid, frame and inner grid all bind IsEnabled to the same item
                // property, so one value enables or disables the whole row.
                rootGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

                // The shadow is switched off only when running on macOS; every other platform gets
                // HasShadow true.
                var frame = new Frame
                {
                    Margin = new Thickness(1, 10, 1, 1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform != Device.macOS
                };
                frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
                // The border colour comes from the item's BorderColor, so the item can change the
                // frame outline.
                frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.TwoWay));
                RegisterName(nameScope, "frame", frame);

                var grid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    RowSpacing = 0
                };
                grid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                RegisterName(nameScope, "grid", grid);

                var mainGrid = new Grid { RowSpacing = 0 };
                // Star widths of 70 and 30 divide the available width in that ratio, about 210 and
                // 90 units on a 300-unit row before column spacing.
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

                // Left column: product details
                var detailsGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                // Row 0, column 0 of mainGrid holds the product details; the totals sit in column
                // 1 of the same row.
                Grid.SetRow(detailsGrid, 0);
                Grid.SetColumn(detailsGrid, 0);
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var detailsStack = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(detailsStack, 0);
                Grid.SetColumn(detailsStack, 0);

                var nameStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = headingStyle
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Product.Name"));
                nameStack.Children.Add(nameLabel);
                detailsStack.Children.Add(nameStack);

                var descriptionStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                var description = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = labelStyle
                };
                // The description label is shown or hidden by the converter applied to
                // Description, while its text is bound to the same property.
                description.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: stringNullOrEmptyConverter));
                description.SetBinding(Label.TextProperty, new Binding("Description"));
                RegisterName(nameScope, "description", description);
                descriptionStack.Children.Add(description);
                detailsStack.Children.Add(descriptionStack);

                var amountsStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 13
                };

                var quantityStack = new StackLayout { Orientation = StackOrientation.Vertical };
                // Each figure gets a green caption from CreateCaptionLabel above its value, in a
                // vertical stack inside the horizontal amounts row.
                quantityStack.Children.Add(CreateCaptionLabel("Qty", labelStyle));
                var quantityLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = labelStyle
                };
                // The format string groups thousands and keeps two decimals, so a quantity of
                // 1234.5 shows as "1,234.50" in an invariant-style culture.
                quantityLabel.SetBinding(Label.TextProperty, new Binding("MyQuantity", stringFormat: "{0:#,0.00}"));
                quantityStack.Children.Add(quantityLabel);
                amountsStack.Children.Add(quantityStack);

                var priceStack = new StackLayout { Orientation = StackOrientation.Vertical };
                priceStack.Children.Add(CreateCaptionLabel("Price", labelStyle));
                var priceLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = labelStyle
                };
                // Price text is set through DecimalFormatBehavior bound to Price, not through a
                // Label.TextProperty binding, so what the label shows depends on that behavior.
                var priceBehavior = new DecimalFormatBehavior();
                priceBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("Price", converter: decimalConverter));
                priceLabel.Behaviors.Add(priceBehavior);
                priceStack.Children.Add(priceLabel);
                amountsStack.Children.Add(priceStack);

                var discountStack = new StackLayout { Orientation = StackOrientation.Vertical };
                discountStack.Children.Add(CreateCaptionLabel("Disc", labelStyle));
                var discountLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = labelStyle
                };
                // Discount binds straight to the label text through the decimal converter, without
                // the behavior used for price and net amount.
                discountLabel.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: decimalConverter));
                discountStack.Children.Add(discountLabel);
                amountsStack.Children.Add(discountStack);

                var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
                var taxCaption = CreateCaptionLabel("Tax Amount", labelStyle);
                // Caption and value both take their visibility from TaxAmount through the same
                // converter, so the whole tax column appears or disappears together.
                taxCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: decimalExistConverter));
                taxStack.Children.Add(taxCaption);
                var taxLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = labelStyle
                };
                taxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: decimalExistConverter));
                // This binding is two-way with the decimal converter and a two-decimal format, the
                // only amount in the row bound in both directions.
                taxLabel.SetBinding(Label.TextProperty, new Binding("TaxAmount", BindingMode.TwoWay, decimalConverter, null, "{0:0.00}"));
                taxStack.Children.Add(taxLabel);
                amountsStack.Children.Add(taxStack);

                detailsStack.Children.Add(amountsStack);
                detailsGrid.Children.Add(detailsStack);
                mainGrid.Children.Add(detailsGrid);

                // Right column: net amount, tax rate and validation state
                var totalsGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // Column 1 is the narrower 30-star column; EndAndExpand pushes the totals to the
                // right edge.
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
                // Net amount uses the same behavior pattern as price, shown in bold.
                var netAmountBehavior = new DecimalFormatBehavior();
                netAmountBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("NetAmount", converter: decimalConverter));
                netAmountLabel.Behaviors.Add(netAmountBehavior);
                netAmountStack.Children.Add(netAmountLabel);
                totalsStack.Children.Add(netAmountStack);

                var taxRateLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = labelStyle,
                    TextColor = Color.FromHex("#1AA1D6")
                };
                // Visibility follows TaxId through the object converter while the text comes from
                // TaxRate, so a rate of 5 reads "+5.00% Tax" only when the item has a TaxId.
                taxRateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxId", converter: validObjectConverter));
                taxRateLabel.SetBinding(Label.TextProperty, new Binding("TaxRate", stringFormat: "+{0:#,0.00}% Tax"));
                totalsStack.Children.Add(taxRateLabel);

                var errorStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                // The text is fixed; only its visibility changes, following the item's
                // DisplayError.
                var errorLabel = new Label
                {
                    Style = labelStyle,
                    Text = "Validation Error",
                    TextColor = Color.Red
                };
                errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
                errorStack.Children.Add(errorLabel);
                totalsStack.Children.Add(errorStack);

                totalsGrid.Children.Add(totalsStack);
                mainGrid.Children.Add(totalsGrid);

                // Second row: serial number
                var serialGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                // The serial number sits in row 1 and spans both columns, so it can use the full
                // width under the details and totals.
                Grid.SetRow(serialGrid, 1);
                Grid.SetColumn(serialGrid, 0);
                Grid.SetColumnSpan(serialGrid, 2);
                serialGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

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
                // The serial label is shown or hidden by the string converter on SerialNumber, and
                // is registered as "LblSerialNumber" for lookup within the cell.
                serialNumberLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SerialNumber", converter: stringNullOrEmptyConverter));
                serialNumberLabel.SetBinding(Label.TextProperty, new Binding("SerialNumber"));
                RegisterName(nameScope, "LblSerialNumber", serialNumberLabel);
                serialStack.Children.Add(serialNumberLabel);
                serialOuterStack.Children.Add(serialStack);
                serialGrid.Children.Add(serialOuterStack);
                mainGrid.Children.Add(serialGrid);

                // The tree is put together inside out: mainGrid into grid, grid into frame, frame
                // into rootGrid, and rootGrid becomes the cell's view.
                grid.Children.Add(mainGrid);
                frame.Content = grid;
                rootGrid.Children.Add(frame);
                cell.View = rootGrid;
                return cell;
            }

            /// <summary>
            /// Builds the small green, non-wrapping caption used above each figure, using the style
            /// passed in.
            /// </summary>
            private static Label CreateCaptionLabel(string text, Style style)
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
            /// Registers the element under the name in the cell's own scope, then uses that name as
            /// StyleId unless the element already has one.
            /// </summary>
            private static void RegisterName(INameScope scope, string name, Element element)
            {
                scope.RegisterName(name, element);
                // An existing StyleId is kept; only a null StyleId is replaced by the registered
                // name.
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Looks up a resource by key, first in the Resources of each VisualElement in
            /// parentValues, then in Application.Current.Resources; null means neither place has
            /// it.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    // The first element in parentValues that holds the key wins, so an earlier
                    // entry hides the same key further along.
                    foreach (var value in parentValues)
                    {
                        // Entries that are not VisualElement, or that have no Resources, are
                        // skipped rather than stopping the search.
                        if (value is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out var resource))
                        {
                            return resource;
                        }
                    }
                }

                var application = Application.Current;
                // The null-conditional check lets the lookup fall through to null when there is no
                // current application or it has no resources.
                if (application?.Resources != null && application.Resources.TryGetValue(key, out var appResource))
                {
                    return appResource;
                }

                return null;
            }
        }
    }
}
