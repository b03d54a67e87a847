/*
 * Builds, entirely in code, the list cell for one transfer-in line: a framed card with the product
 * name, an optional description, five formatted figures, a validation-error marker and an optional
 * serial number, all bound to the cell's binding context. LoadDataTemplate assembles the element
 * tree from the inside out, attaches it to a ViewCell and registers four named elements in a
 * per-cell NameScope. CreateFigureColumn builds each caption-and-value pair of the figures row.
 * FindResource reads styles and converters from the application resources while the tree is built,
 * so those resources must already be loaded before the first cell is created.
 */
namespace LorroTix.Views.TransferIn
{
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class TransferInFormView : ContentPage
    {
        private sealed partial class TransferLineTemplate
        {
            /// <summary>
            /// Each call builds a fresh ViewCell and element tree, so no view instance is shared
            /// between rows; the result is returned as object rather than ViewCell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // The scope is attached to this cell only, so the names registered at the end
                // resolve per row and identical names in other rows do not collide.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);

                var rootGrid = new Grid
                {
                    Padding = new Thickness(2),
                    BackgroundColor = Color.Transparent
                };
                // IsEnabled is bound one way on rootGrid, frame and grid alike, so the item's
                // IsEnabled value reaches each layer through the inherited binding context.
                rootGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));

                // HasShadow is true only on Android, iOS and UWP; on any other runtime platform
                // the frame is drawn without a shadow.
                var frame = new Frame
                {
                    Margin = new Thickness(1, 10, 1, 1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android
                        || Device.RuntimePlatform == Device.iOS
                        || Device.RuntimePlatform == Device.UWP
                };
                frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));
                // The border colour is not fixed here but taken from the item's BorderColor
                // property.
                frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.OneWay));

                var grid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    RowSpacing = 0d
                };
                grid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                // Two equal star columns, but every section below spans both, and no rows are
                // defined; the sections are placed at row indexes 0, 1 and 2 in the order header,
                // figures, serial number.
                var contentGrid = new Grid { RowSpacing = 0d };
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Product name and description
                var headerGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(headerGrid, 0);
                Grid.SetColumn(headerGrid, 0);
                Grid.SetColumnSpan(headerGrid, 2);
                headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var headerStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(headerStack, 0);
                Grid.SetColumn(headerStack, 0);

                var nameStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                // FindResource throws KeyNotFoundException for a missing key, so a missing style
                // or converter makes LoadDataTemplate fail rather than fall back to a default.
                var nameLabel = new Label { Style = (Style)FindResource("HeadingLableFont") };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Product.Name"));
                nameStack.Children.Add(nameLabel);
                headerStack.Children.Add(nameStack);

                var descriptionStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                var description = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = (Style)FindResource("LableFont")
                };
                // Visibility comes from the same Description string passed through the
                // StringNullOrEmptyBoolConverter resource, while the text is bound separately just
                // below.
                description.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Description", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")));
                description.SetBinding(Label.TextProperty, new Binding("Description"));
                descriptionStack.Children.Add(description);
                headerStack.Children.Add(descriptionStack);

                headerGrid.Children.Add(headerStack);
                contentGrid.Children.Add(headerGrid);

                // Figures
                var figuresGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(figuresGrid, 1);
                Grid.SetColumn(figuresGrid, 0);
                Grid.SetColumnSpan(figuresGrid, 2);

                var figuresStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                // The five figures appear left to right in this order; each value uses the format
                // #,0.00, so 1234.5 shows as "1,234.50" and a quantity of 3 as "3.00".
                figuresStack.Children.Add(CreateFigureColumn("Price", "SalePrice"));
                figuresStack.Children.Add(CreateFigureColumn("Out Quantity", "OutQuantity"));
                figuresStack.Children.Add(CreateFigureColumn("Already Received", "ReceivedQuantity"));
                figuresStack.Children.Add(CreateFigureColumn("Qty", "MyQuantity"));
                figuresStack.Children.Add(CreateFigureColumn("Net Amount", "NetAmount"));

                var errorStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.End,
                    Orientation = StackOrientation.Horizontal
                };
                // The message text is fixed; only its visibility follows the item's DisplayError,
                // and it sits as the sixth entry of the horizontal figures stack.
                var errorLabel = new Label
                {
                    Style = (Style)FindResource("LableFont"),
                    Text = "Validation Error",
                    TextColor = Color.Red
                };
                errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.OneWay));
                errorStack.Children.Add(errorLabel);
                figuresStack.Children.Add(errorStack);

                figuresGrid.Children.Add(figuresStack);
                contentGrid.Children.Add(figuresGrid);

                // Serial number
                var serialGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(serialGrid, 2);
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
                var lblSerialNumber = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = (Style)FindResource("LableFont")
                };
                // Built the same way as the description: visibility and text both bind to
                // SerialNumber, visibility through the StringNullOrEmptyBoolConverter resource.
                lblSerialNumber.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("SerialNumber", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")));
                lblSerialNumber.SetBinding(Label.TextProperty, new Binding("SerialNumber"));
                serialStack.Children.Add(lblSerialNumber);
                serialOuterStack.Children.Add(serialStack);
                serialGrid.Children.Add(serialOuterStack);
                contentGrid.Children.Add(serialGrid);

                // The tree is joined from the inside out: contentGrid into grid, grid into frame,
                // frame into rootGrid, and rootGrid becomes the cell's view.
                grid.Children.Add(contentGrid);
                frame.Content = grid;
                rootGrid.Children.Add(frame);
                cell.View = rootGrid;

                ((INameScope)nameScope).RegisterName("frame", frame);
                // StyleId mirrors each registered name; only frame, grid, description and
                // LblSerialNumber are named, so the other elements cannot be found by name in this
                // scope.
                frame.StyleId = "frame";
                ((INameScope)nameScope).RegisterName("grid", grid);
                grid.StyleId = "grid";
                ((INameScope)nameScope).RegisterName("description", description);
                description.StyleId = "description";
                ((INameScope)nameScope).RegisterName("LblSerialNumber", lblSerialNumber);
                lblSerialNumber.StyleId = "LblSerialNumber";

                return cell;
            }

            /// <summary>
            /// Returns a vertical pair: a green caption with fixed text above a right-aligned value
            /// label bound to the given property path with the #,0.00 format.
            /// </summary>
            private StackLayout CreateFigureColumn(string caption, string path)
            {
                var column = new StackLayout { Orientation = StackOrientation.Vertical };
                column.Children.Add(new Label
                {
                    Style = (Style)FindResource("LableFont"),
                    Text = caption,
                    TextColor = Color.Green
                });
                var value = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    Style = (Style)FindResource("LableFont")
                };
                value.SetBinding(Label.TextProperty, new Binding(path, stringFormat: "{0:#,0.00}"));
                column.Children.Add(value);
                return column;
            }

            /// <summary>
            /// Resolves a resource from the application resources.
            /// </summary>
            private object FindResource(string key)
            {
                // Only Application.Current.Resources is searched; a null Application.Current, null
                // Resources or an absent key all lead to the KeyNotFoundException below, whose
                // message includes the key.
                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
