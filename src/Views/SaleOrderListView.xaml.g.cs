using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using LorroTix.Behaviors;
namespace LorroTix.Views {
    public partial class SaleOrderListView : global::Xamarin.Forms.ContentPage {
        
        private sealed class SaleOrderItemTemplate {
            private readonly VisualElement owner;

            internal SaleOrderItemTemplate(VisualElement owner) {
                this.owner = owner;
            }

            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                var nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(cell, nameScope);

                var container = new Grid {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2),
                    BackgroundColor = Color.FromRgb(240, 240, 240)
                };

                var frame = new Frame {
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform != Device.iOS && Device.RuntimePlatform != Device.macOS,
                    OutlineColor = Color.White
                };
                RegisterName(nameScope, "frame", frame);

                var grid = new Grid {
                    Padding = new Thickness(10, 10, 10, 10),
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                RegisterName(nameScope, "grid", grid);

                var mainGrid = new Grid { RowSpacing = 0 };
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });

                var leftGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(leftGrid, 0);
                Grid.SetColumn(leftGrid, 0);
                leftGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var leftStack = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(leftStack, 0);
                Grid.SetColumn(leftStack, 0);

                var customerStack = new StackLayout { Style = FindStyle("StackLayoutStart") };
                var customerLabel = new Label { Style = FindStyle("HeadingLableFont"), TextColor = Color.Black };
                customerLabel.SetBinding(Label.TextProperty, new Binding("Customer.Name"));
                customerStack.Children.Add(customerLabel);
                leftStack.Children.Add(customerStack);

                var dateStack = new StackLayout { Style = FindStyle("StackLayoutStart") };
                var dateCaption = new Label {
                    MinimumWidthRequest = 140d,
                    Style = FindStyle("LableFont"),
                    Text = "Date:",
                    TextColor = Color.Green
                };
                dateStack.Children.Add(dateCaption);
                var dateLabel = new Label { Style = FindStyle("LableFont"), TextColor = Color.Black };
                dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: FindConverter("UtcToLocalDateTimeConverter"), stringFormat: "{0:dd-MM-yyyy}"));
                dateStack.Children.Add(dateLabel);
                leftStack.Children.Add(dateStack);

                var deliveryStack = new StackLayout { Style = FindStyle("StackLayoutStart") };
                var deliveryCaption = new Label {
                    MinimumWidthRequest = 140d,
                    Style = FindStyle("LableFont"),
                    Text = "Delivery Date:",
                    TextColor = Color.Green
                };
                deliveryStack.Children.Add(deliveryCaption);
                var deliveryLabel = new Label { Style = FindStyle("LableFont"), TextColor = Color.Black };
                deliveryLabel.SetBinding(Label.TextProperty, new Binding("DeliveryDate", converter: FindConverter("UtcToLocalDateTimeConverter"), stringFormat: "{0:dd-MM-yyyy}"));
                deliveryStack.Children.Add(deliveryLabel);
                leftStack.Children.Add(deliveryStack);

                leftGrid.Children.Add(leftStack);
                mainGrid.Children.Add(leftGrid);

                var rightGrid = new Grid {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(rightGrid, 0);
                Grid.SetColumn(rightGrid, 1);

                var rightStack = new StackLayout { Orientation = StackOrientation.Vertical };

                var numberStack = new StackLayout {
                    Padding = new Thickness(0, 6, 0, 0),
                    Style = FindStyle("StackLayoutEnd")
                };
                var numberLabel = new Label { Style = FindStyle("LableFont"), TextColor = Color.Black };
                numberLabel.SetBinding(Label.TextProperty, new Binding("Number"));
                numberStack.Children.Add(numberLabel);
                rightStack.Children.Add(numberStack);

                var amountStack = new StackLayout { Spacing = 3d, Style = FindStyle("StackLayoutEnd") };
                var currencyLabel = new Label { Style = FindStyle("HeadingLableFont"), TextColor = Color.Black };
                currencyLabel.SetBinding(Label.TextProperty, new Binding("Currency", converter: FindConverter("LocalCurrencyConverter")));
                amountStack.Children.Add(currencyLabel);
                var netAmountLabel = new Label { Style = FindStyle("HeadingLableFont"), TextColor = Color.Black };
                var netAmountFormat = new DecimalFormatBehavior();
                netAmountFormat.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("NetAmount", converter: FindConverter("DecimalConverter")));
                netAmountLabel.Behaviors.Add(netAmountFormat);
                amountStack.Children.Add(netAmountLabel);
                rightStack.Children.Add(amountStack);

                var statusStack = new StackLayout { Style = FindStyle("StackLayoutEnd") };
                var statusLabel = new Label { Style = FindStyle("LableFont"), TextColor = Color.OrangeRed };
                statusLabel.SetBinding(Label.TextProperty, new Binding("Status", converter: FindConverter("EnumDescriptionConverter")));
                statusStack.Children.Add(statusLabel);
                rightStack.Children.Add(statusStack);

                rightGrid.Children.Add(rightStack);
                mainGrid.Children.Add(rightGrid);

                grid.Children.Add(mainGrid);
                frame.Content = grid;
                container.Children.Add(frame);
                cell.View = container;
                return cell;
            }

            private static void RegisterName(global::Xamarin.Forms.Internals.NameScope nameScope, string name, Element element) {
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName(name, element);
                if (element.StyleId == null) {
                    element.StyleId = name;
                }
            }

            private Style FindStyle(string key) {
                return FindResource(key) as Style;
            }

            private IValueConverter FindConverter(string key) {
                return FindResource(key) as IValueConverter;
            }

            private object FindResource(string key) {
                object value;
                if (owner != null && owner.Resources != null && owner.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                var application = Application.Current;
                if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                return null;
            }
        }
    }
}
