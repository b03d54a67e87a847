/*
 * Builds in code the list cell for one inventory adjustment line: product name and quantity on the
 * left, cost on the right, and a serial number row underneath that spans both columns. The labels
 * bind to Product.Name, Quantity, Cost and SerialNumber on whatever binding context the cell
 * receives, so one layout serves every item. Platform checks choose the frame's shadow and the
 * cost font size. FindResource supplies the converter and label style, looking first in the page's
 * resources and then in the application's.
 */
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class InventoryAdjustmentPostView : ContentPage
    {
        /// <summary>
        /// Each call builds a new, unshared tree of views, and the labels show nothing until the
        /// returned cell gets a binding context. The nesting is contentGrid inside grid, inside
        /// frame, inside rootGrid.
        /// </summary>
        private ViewCell CreateAdjustmentItemCell()
        {
            var productNameLabel = new Label
            {
                FontSize = 10,
                TextColor = Color.Gray
            };
            productNameLabel.SetBinding(Label.TextProperty, "Product.Name");

            var productNameRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            productNameRow.Children.Add(productNameLabel);

            var quantityCaptionLabel = new Label
            {
                FontSize = 10,
                Text = "Quantity:",
                TextColor = Color.Green
            };

            var quantityLabel = new Label
            {
                FontSize = 10,
                TextColor = Color.Black
            };
            // The format "{0:#,0.00}" groups thousands and always keeps two decimals. For example,
            // 1234.5 shows as "1,234.50" and 0 shows as "0.00", because the 0 before the point
            // forces a leading digit. The separators follow the current culture.
            quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity", stringFormat: "{0:#,0.00}"));

            var quantityRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            quantityRow.Children.Add(quantityCaptionLabel);
            quantityRow.Children.Add(quantityLabel);

            var detailsStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // These set detailsStack's cell inside detailsGrid to row 0, column 0, which is also
            // the default.
            Grid.SetRow(detailsStack, 0);
            Grid.SetColumn(detailsStack, 0);
            detailsStack.Children.Add(productNameRow);
            detailsStack.Children.Add(quantityRow);

            var detailsGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center
            };
            // detailsGrid takes column 0 of contentGrid and costGrid takes column 1. Both column
            // definitions are Star, so each side gets half the row's width.
            Grid.SetRow(detailsGrid, 0);
            Grid.SetColumn(detailsGrid, 0);
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            detailsGrid.Children.Add(detailsStack);

            var costLabel = new Label
            {
                FontSize = GetCostFontSize(),
                TextColor = Color.Black
            };
            // Cost uses the same two-decimal grouped format as Quantity, so 99 shows as "99.00".
            costLabel.SetBinding(Label.TextProperty, new Binding("Cost", stringFormat: "{0:#,0.00}"));

            var costRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            costRow.Children.Add(costLabel);

            var costStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            costStack.Children.Add(costRow);

            // End and Start pin the cost to the top right of its column instead of centering it
            // beside the two detail rows.
            var costGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(costGrid, 0);
            Grid.SetColumn(costGrid, 1);
            costGrid.Children.Add(costStack);

            var serialNumberLabel = new Label
            {
                StyleId = "LblSerialNumber",
                LineBreakMode = LineBreakMode.WordWrap
            };
            // Visibility comes from SerialNumber passed through the converter that FindResource
            // finds under this key. The text is bound separately two lines below.
            serialNumberLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("SerialNumber", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")));
            // If no resource has this key, FindResource returns null and the cast passes that null
            // through to Style.
            serialNumberLabel.Style = (Style)FindResource("LableFont");
            serialNumberLabel.SetBinding(Label.TextProperty, "SerialNumber");

            var serialNumberRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            serialNumberRow.Children.Add(serialNumberLabel);

            var serialNumberStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(serialNumberStack, 0);
            Grid.SetColumn(serialNumberStack, 0);
            serialNumberStack.Children.Add(serialNumberRow);

            var serialNumberGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center
            };
            // Row 1 with a span of 2 places the serial number under both the details and the cost,
            // so long values can wrap across the full cell width.
            Grid.SetRow(serialNumberGrid, 1);
            Grid.SetColumn(serialNumberGrid, 0);
            Grid.SetColumnSpan(serialNumberGrid, 2);
            serialNumberGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            serialNumberGrid.Children.Add(serialNumberStack);

            var contentGrid = new Grid
            {
                RowSpacing = 0
            };
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.Children.Add(detailsGrid);
            contentGrid.Children.Add(costGrid);
            contentGrid.Children.Add(serialNumberGrid);

            var grid = new Grid
            {
                StyleId = "grid",
                Padding = new Thickness(10, 10, 10, 10),
                RowSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.Children.Add(contentGrid);

            var frame = new Frame
            {
                StyleId = "frame",
                Margin = new Thickness(1),
                Padding = new Thickness(1),
                CornerRadius = 2,
                BorderColor = Color.White,
                Content = grid
            };
            // Android and UWP get a shadow, while iOS and macOS have it turned off. Any other
            // platform keeps Frame's default HasShadow.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                case Device.UWP:
                    frame.HasShadow = true;
                    break;
                case Device.iOS:
                case Device.macOS:
                    frame.HasShadow = false;
                    break;
            }

            var rootGrid = new Grid
            {
                Margin = new Thickness(1),
                Padding = new Thickness(2),
                BackgroundColor = Color.FromRgb(240, 240, 240)
            };
            rootGrid.Children.Add(frame);

            return new ViewCell { View = rootGrid };
        }

        /// <summary>
        /// Worked cases: macOS gives 12. A UWP phone gives 10 and any other UWP idiom gives 11. On
        /// every other platform a tablet gives 12 and anything else gives 10, so an Android phone
        /// gets 10 and an iPad gets 12.
        /// </summary>
        private static double GetCostFontSize()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.macOS:
                    return 12;
                case Device.UWP:
                    return Device.Idiom == TargetIdiom.Phone ? 10 : 11;
                default:
                    return Device.Idiom == TargetIdiom.Tablet ? 12 : 10;
            }
        }

        /// <summary>
        /// Page-level entries win over application-level ones with the same key. The ?. guards a
        /// missing Application.Current, and null is returned when neither dictionary holds the key.
        /// </summary>
        private object FindResource(string key)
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
