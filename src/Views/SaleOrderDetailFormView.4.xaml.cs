/*
 * Builds the list cell for one discount entry: a ViewCell whose nested grids and a frame hold the
 * discount name in one column and its value in the next. The value column carries three separate
 * displays (percent, amount and price), each shown or hidden by its own bindings, so which one
 * appears depends on the bound item. Styles and converters come from FindResource, which searches
 * the elements in parentValues in order and then the application resources. Because FindResource
 * runs while the cell is being built, every key it asks for must already be present by then, or
 * construction throws.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class SaleOrderDetailFormView
    {
        private sealed partial class iq
        {
            /// <summary>
            /// Creates a new cell tree on every call and returns it as object. All displayed values
            /// come from bindings resolved against the cell's binding context, so the same template
            /// serves every item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var cellGrid = new Grid
                {
                    Margin = new Thickness(0d, 0d, 0d, 0d),
                    Padding = new Thickness(2d),
                    BackgroundColor = Color.Transparent
                };

                var frame = new Frame
                {
                    Margin = new Thickness(1d, 1d, 1d, 1d),
                    Padding = new Thickness(1d),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform != Device.macOS
                };
                // The new name scope is attached to the cell, so the "frame" name registered next
                // can be found from inside this cell.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("frame", frame);
                // A StyleId set earlier is kept; "frame" is used only when none exists.
                if (frame.StyleId == null)
                    frame.StyleId = "frame";
                // The frame's outline color follows the item's BorderColor property in both
                // directions.
                frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.TwoWay));

                var frameGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(frameGrid, 0);
                Grid.SetColumn(frameGrid, 0);
                frameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var innerGrid = new Grid { RowSpacing = 0d };

                var contentGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(contentGrid, 0);
                Grid.SetColumn(contentGrid, 0);
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // Discount name
                var nameColumn = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(nameColumn, 0);
                Grid.SetColumn(nameColumn, 0);
                var nameStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 13d };
                var nameInnerStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = (Style)FindResource("LableFont"),
                    FontSize = 14d
                };
                // Nested path: the item must expose Discount, and that object's Name supplies the
                // text.
                nameLabel.SetBinding(Label.TextProperty, new Binding("Discount.Name"));
                nameInnerStack.Children.Add(nameLabel);
                nameStack.Children.Add(nameInnerStack);
                nameColumn.Children.Add(nameStack);
                contentGrid.Children.Add(nameColumn);

                // Discount value
                var valueColumn = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(valueColumn, 0);
                // The value display sits in column 1, beside the name in column 0.
                Grid.SetColumn(valueColumn, 1);
                var valueStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 13d };

                var percentStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // Two conditions control this display: the stack shows only when
                // IsDiscountInPercent is true, and the label inside shows only when
                // IfDecimalValueExistConverter accepts DiscountInPercent. The text appears only
                // when both pass.
                percentStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInPercent", BindingMode.TwoWay));
                var percentLabel = new Label();
                percentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DiscountInPercent",
                    converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
                percentLabel.LineBreakMode = LineBreakMode.NoWrap;
                percentLabel.Style = (Style)FindResource("LableFont");
                percentLabel.FontSize = 14d;
                // DecimalConverter runs before the format string is applied, so a converted value
                // of 12.5 is shown as "12.50 %".
                percentLabel.SetBinding(Label.TextProperty, new Binding("DiscountInPercent",
                    converter: (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0.00} %"));
                percentStack.Children.Add(percentLabel);
                valueStack.Children.Add(percentStack);

                var amountStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                amountStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInAmount", BindingMode.TwoWay));
                var amountLabel = new Label();
                amountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DiscountInAmount",
                    converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
                amountLabel.LineBreakMode = LineBreakMode.NoWrap;
                amountLabel.Style = (Style)FindResource("LableFont");
                amountLabel.FontSize = 14d;
                // Uses the same two conditions as the percent display, with IsDiscountInAmount and
                // DiscountInAmount. Two decimals and no suffix, so 7 is shown as "7.00".
                amountLabel.SetBinding(Label.TextProperty, new Binding("DiscountInAmount",
                    converter: (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0.00}"));
                amountStack.Children.Add(amountLabel);
                valueStack.Children.Add(amountStack);

                var priceStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                priceStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInPrice", BindingMode.TwoWay));
                var priceLabel = new Label();
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DiscountInPrice",
                    converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
                priceLabel.LineBreakMode = LineBreakMode.NoWrap;
                priceLabel.Style = (Style)FindResource("LableFont");
                priceLabel.FontSize = 14d;
                // The format has no decimals, so a converted value of 3.6 is rounded and shown as
                // "4 dp".
                priceLabel.SetBinding(Label.TextProperty, new Binding("DiscountInPrice",
                    converter: (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0} dp"));
                priceStack.Children.Add(priceLabel);
                valueStack.Children.Add(priceStack);

                valueColumn.Children.Add(valueStack);
                contentGrid.Children.Add(valueColumn);

                // The parts are then joined from the inside out: the content grid goes into the
                // inner grid, that goes into the frame's grid, then the frame, and finally the
                // cell's root grid.
                innerGrid.Children.Add(contentGrid);
                frameGrid.Children.Add(innerGrid);
                frame.Content = frameGrid;
                cellGrid.Children.Add(frame);
                cell.View = cellGrid;
                return cell;
            }

            /// <summary>
            /// Looks up a resource key and returns the first match found, or throws if no source
            /// has it.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not VisualElements, or have no resource dictionary, are
                        // skipped. The earliest element in parentValues that holds the key wins.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                // The application's resources are searched only after none of the parent elements
                // has the key. If there is no current application, this step is skipped.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                // The exception names the missing key, so a misspelled style or converter key
                // fails while the cell is being built, not later when it is displayed.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
