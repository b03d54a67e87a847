/*
 * Builds, in code, the list cell that shows one discount entry: a bordered frame holding a grid
 * with the discount name on the left and its value on the right. The value column stacks three
 * variants (percent, amount, price), and each shows only when both its holder's flag and its
 * label's value-exists converter let it. Styles and converters come from FindResource, which
 * searches the parentValues elements first and then the application resources. Every visual
 * property except fixed layout is bound, so the same cell tree serves any item it is given as
 * binding context.
 */
using LorroTix.Models.ItemManagement;
using LorroTix.Models.PurchasingManagement;
using LorroTix.Models.Shared;
using LorroTix.Resources.Strings;
using LorroTix.Services.FeatherDataService.PurchasingManagement;
using LorroTix.Services.SearchViewService;
using LorroTix.ViewModels.PurchaseReturn;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using LorroTix.Constants;

namespace LorroTix.Views
{
    public partial class PurchaseReturnDetailFormView : ContentPage
    {
        private sealed partial class ff
        {
            /// <summary>
            /// Returns a brand-new cell on each call, so no views are shared between rows and each
            /// row gets its own bindings and name scope.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var cellGrid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(2),
                    BackgroundColor = Color.Transparent
                };

                // The shadow is on only for Android, iOS and UWP; on any other runtime platform
                // the frame has no shadow.
                var frame = new Frame
                {
                    Margin = new Thickness(1, 1, 1, 1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android
                        || Device.RuntimePlatform == Device.iOS
                        || Device.RuntimePlatform == Device.UWP
                };

                // The name scope belongs to this cell alone, so every row can register the name
                // "frame" without clashing with the others.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("frame", frame);
                // The StyleId is set only when none is present, so a value already assigned to the
                // frame is kept.
                if (frame.StyleId == null)
                {
                    frame.StyleId = "frame";
                }

                // The frame's outline color tracks the item's BorderColor one way, so a change on
                // the item recolors the border but nothing flows back.
                frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.OneWay));

                var frameGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(frameGrid, 0);
                Grid.SetColumn(frameGrid, 0);
                // A single star row lets the content take the full height, and VerticalOptions
                // centers it.
                frameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var innerGrid = new Grid { RowSpacing = 0 };

                var contentGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(contentGrid, 0);
                Grid.SetColumn(contentGrid, 0);
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // Discount name column
                var nameRow = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(nameRow, 0);
                Grid.SetColumn(nameRow, 0);
                var nameColumn = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 13 };
                var nameHolder = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                var nameLabel = new Label { LineBreakMode = LineBreakMode.WordWrap };
                // FindResource returns null when the key is found nowhere, and the cast then
                // leaves the label without a style rather than failing.
                nameLabel.Style = (Style)FindResource("LableFont");
                nameLabel.FontSize = 14;
                // This is a nested path, so the item needs a Discount object that has a Name.
                nameLabel.SetBinding(Label.TextProperty, new Binding("Discount.Name"));
                nameHolder.Children.Add(nameLabel);
                nameColumn.Children.Add(nameHolder);
                nameRow.Children.Add(nameColumn);
                contentGrid.Children.Add(nameRow);

                // Discount value column
                var valueRow = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(valueRow, 0);
                Grid.SetColumn(valueRow, 1);
                var valueColumn = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 13 };

                var percentHolder = new StackLayout { Orientation = StackOrientation.Vertical };
                // Visibility is gated twice: the holder follows IsDiscountInPercent and the label
                // follows whether DiscountInPercent has a value, so text shows only when both
                // allow it.
                percentHolder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInPercent", BindingMode.OneWay));
                percentHolder.HorizontalOptions = LayoutOptions.Center;
                percentHolder.VerticalOptions = LayoutOptions.Center;
                var percentLabel = new Label();
                percentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DiscountInPercent", converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
                percentLabel.LineBreakMode = LineBreakMode.WordWrap;
                percentLabel.Style = (Style)FindResource("LableFont");
                percentLabel.FontSize = 14;
                // The string format is applied to the converter's output; for example, if
                // DecimalConverter yields 12.5, the label reads "12.50 %".
                percentLabel.SetBinding(Label.TextProperty, new Binding("DiscountInPercent", converter: (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0.00} %"));
                percentHolder.Children.Add(percentLabel);
                valueColumn.Children.Add(percentHolder);

                var amountHolder = new StackLayout { Orientation = StackOrientation.Vertical };
                amountHolder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInAmount", BindingMode.OneWay));
                var amountLabel = new Label();
                amountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DiscountInAmount", converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
                amountLabel.LineBreakMode = LineBreakMode.WordWrap;
                amountLabel.Style = (Style)FindResource("LableFont");
                amountLabel.FontSize = 14;
                // The amount is shown with two decimals and no unit, so 7 becomes "7.00".
                amountLabel.SetBinding(Label.TextProperty, new Binding("DiscountInAmount", converter: (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0.00}"));
                amountHolder.Children.Add(amountLabel);
                valueColumn.Children.Add(amountHolder);

                var priceHolder = new StackLayout { Orientation = StackOrientation.Vertical };
                priceHolder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInPrice", BindingMode.OneWay));
                var priceLabel = new Label();
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DiscountInPrice", converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
                priceLabel.LineBreakMode = LineBreakMode.WordWrap;
                priceLabel.Style = (Style)FindResource("LableFont");
                priceLabel.FontSize = 14;
                // The "0" format rounds to a whole number, so 3.6 appears as "4 dp".
                priceLabel.SetBinding(Label.TextProperty, new Binding("DiscountInPrice", converter: (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0} dp"));
                priceHolder.Children.Add(priceLabel);
                valueColumn.Children.Add(priceHolder);

                valueRow.Children.Add(valueColumn);
                contentGrid.Children.Add(valueRow);

                // The tree is assembled from the inside out, and the cell's View is assigned last,
                // once the full hierarchy exists.
                innerGrid.Children.Add(contentGrid);
                frameGrid.Children.Add(innerGrid);
                frame.Content = frameGrid;
                cellGrid.Children.Add(frame);
                cell.View = cellGrid;
                return cell;
            }

            /// <summary>
            /// Looks up a resource by key across the parentValues sequence in order, and the first
            /// VisualElement whose own Resources contains the key wins. Entries that are not
            /// VisualElements, or that have no Resources, are skipped.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                // Application-wide resources are used only when no parent element supplied the
                // key, so a parent can override an app-level style or converter.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                // A null result reaches callers as a null Style or converter, and a binding with a
                // null converter passes the raw value through unchanged.
                return null;
            }
        }
    }
}
