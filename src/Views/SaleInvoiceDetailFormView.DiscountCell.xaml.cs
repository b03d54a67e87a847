/*
 * Builds in code the ViewCell that shows one discount row: the discount name on the left, and
 * three value labels (percent, amount, price) stacked on the right. Styles and converters are
 * looked up by key, first in the page's resources and then in the application's. Each value
 * appears only when a flag on the bound item and a converter on its value both allow it. The frame
 * is registered in a name scope on the cell, so it can be found by the name "frame".
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class SaleInvoiceDetailFormView : ContentPage
    {
        /// <summary>
        /// Each call builds a new set of controls, so every row created from this template gets its
        /// own views and bindings.
        /// </summary>
        private object LoadDiscountItemTemplate()
        {
            // Page resources win over application resources. A key found in neither gives null, so
            // the "as" casts below also give null. The label then keeps its default style, and the
            // binding applies no converter.
            object FindResource(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var value))
                    return value;
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }

            var labelStyle = FindResource("LableFont") as Style;
            var valueExistConverter = FindResource("IfDecimalValueExistConverter") as IValueConverter;
            var decimalConverter = FindResource("DecimalConverter") as IValueConverter;

            // Binds the same path twice: IsVisible goes through the value-exist converter, and
            // Text goes through the decimal converter and then the format. For example, if the
            // converted value is 12.5, the format "{0:0.00} %" shows "12.50 %".
            Label CreateValueLabel(string path, string stringFormat)
            {
                var label = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = labelStyle,
                    FontSize = 14d
                };
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: valueExistConverter));
                label.SetBinding(Label.TextProperty, new Binding(path, converter: decimalConverter, stringFormat: stringFormat));
                return label;
            }

            // The wrapper stack is bound to a separate boolean flag, while the label inside has
            // its own visibility binding. A value shows only when both the flag and the converter
            // allow it.
            StackLayout CreateValueStack(string visibilityPath, Label label)
            {
                var stack = new StackLayout { Orientation = StackOrientation.Vertical };
                stack.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, BindingMode.OneWay));
                stack.Children.Add(label);
                return stack;
            }

            var nameLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = labelStyle,
                FontSize = 14d
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Discount.Name"));

            var nameInnerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            nameInnerStack.Children.Add(nameLabel);

            var nameMiddleStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 13d
            };
            nameMiddleStack.Children.Add(nameInnerStack);

            var nameStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            // Sets row 0, column 0 of contentGrid, so the name sits to the left of the values
            // stack, which goes in column 1.
            Grid.SetRow(nameStack, 0);
            Grid.SetColumn(nameStack, 0);
            nameStack.Children.Add(nameMiddleStack);

            // Only the percent stack is centered; the amount and price stacks keep the default
            // layout options.
            var percentStack = CreateValueStack("IsDiscountInPercent", CreateValueLabel("DiscountInPercent", "{0:0.00} %"));
            percentStack.HorizontalOptions = LayoutOptions.Center;
            percentStack.VerticalOptions = LayoutOptions.Center;

            var amountStack = CreateValueStack("IsDiscountInAmount", CreateValueLabel("DiscountInAmount", "{0:0.00}"));

            // The "0" format rounds to a whole number, so 4.6 shows as "5 dp".
            var priceStack = CreateValueStack("IsDiscountInPrice", CreateValueLabel("DiscountInPrice", "{0:0} dp"));

            var valuesStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 13d
            };
            valuesStack.Children.Add(percentStack);
            valuesStack.Children.Add(amountStack);
            valuesStack.Children.Add(priceStack);

            var valuesOuterStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(valuesOuterStack, 0);
            Grid.SetColumn(valuesOuterStack, 1);
            valuesOuterStack.Children.Add(valuesStack);

            var contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
            };
            Grid.SetRow(contentGrid, 0);
            Grid.SetColumn(contentGrid, 0);
            contentGrid.Children.Add(nameStack);
            contentGrid.Children.Add(valuesOuterStack);

            // Zero row spacing keeps the content from gaining extra gaps inside the frame.
            var spacingGrid = new Grid { RowSpacing = 0d };
            spacingGrid.Children.Add(contentGrid);

            var frameGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
            };
            Grid.SetRow(frameGrid, 0);
            Grid.SetColumn(frameGrid, 0);
            frameGrid.Children.Add(spacingGrid);

            // HasShadow is true only on Android, iOS and UWP, and false on any other runtime
            // platform.
            var frame = new Frame
            {
                StyleId = "frame",
                Margin = new Thickness(1, 1, 1, 1),
                Padding = new Thickness(1),
                CornerRadius = 2f,
                HasShadow = Device.RuntimePlatform == Device.Android
                    || Device.RuntimePlatform == Device.iOS
                    || Device.RuntimePlatform == Device.UWP
            };
            // The outline color follows the bound item's BorderColor and is never written back.
            frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.OneWay));
            frame.Content = frameGrid;

            var outerGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(2),
                BackgroundColor = Color.Transparent
            };
            outerGrid.Children.Add(frame);

            var cell = new ViewCell();
            // Registering the frame in a name scope attached to the cell lets it be looked up by
            // the name "frame", matching its StyleId.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("frame", frame);
            // The outer grid's padding of 2 leaves space around the frame's shadow and outline.
            cell.View = outerGrid;
            return cell;
        }
    }
}
