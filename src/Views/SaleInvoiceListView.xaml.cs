/*
 * Shows a list of sale invoices, newest first, and builds in code the cell that draws each invoice
 * row. The page constructor loads the XAML-declared controls and then adds a descending sort on
 * Date to the list's data source. The nested template class assembles one card per call: a framed
 * grid split 60/40, with customer name and dates on the left and number, status, net and balance
 * on the right, each value bound to a path on the row's item. Styles and converters are looked up
 * by key in the application's resources while the cell is built, so a missing key leaves that
 * style or converter null instead of throwing.
 */
using LorroTix.Behaviors;
using LorroTix.ViewModels;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleInvoiceListView : ContentPage
    {
        public SaleInvoiceListView()
        {
            // The listView field comes from the compiled XAML, so the sort descriptor can only be
            // added after this call has created it.
            InitializeComponent();     
            // Sorting uses the raw Date property of each item, not the converted local text shown
            // in the row, so the order follows the stored values; the name must match the item's
            // property exactly.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "Date",
                Direction = ListSortDirection.Descending
            }); ;
        }

        private sealed partial class InvoiceItemTemplate
        {
            /// <summary>
            /// Builds a fresh control tree on every call, so each row gets its own labels and
            /// behaviors; the returned cell is typed as object and every binding in it resolves
            /// against that row's item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell cell = new ViewCell();

                Grid outerGrid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2),
                    BackgroundColor = Color.FromRgb(240, 240, 240)
                };

                // Shadows are turned on only for Android and UWP; on every other platform
                // HasShadow is false and only the white border outlines the card.
                Frame frame = new Frame
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    BorderColor = Color.White
                };

                Grid grid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    RowSpacing = 0
                };
                // One star row fills the padded grid, so the content grid takes all its height.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                Grid contentGrid = new Grid { RowSpacing = 0 };
                // Star widths split the space in proportion, e.g. 300 units of width give about
                // 180 to the left column and 120 to the right, before column spacing is taken out.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });

                // Left side: customer and dates
                Grid leftGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                // The attached row and column place the left grid in the content grid's first
                // column once it is added there.
                Grid.SetRow(leftGrid, 0);
                Grid.SetColumn(leftGrid, 0);
                leftGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });

                StackLayout leftStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The left grid has a single row, so the stack sits in row 0, column 0 and fills
                // it.
                Grid.SetRow(leftStack, 0);
                Grid.SetColumn(leftStack, 0);

                StackLayout customerStack = new StackLayout { Style = GetStyle("StackLayoutStart") };
                Label customerLabel = new Label
                {
                    Style = GetStyle("HeadingLableFont"),
                    TextColor = Color.Black
                };
                // The path goes through the item's Customer object to its Name.
                customerLabel.SetBinding(Label.TextProperty, new Binding("Customer.Name"));
                customerStack.Children.Add(customerLabel);
                leftStack.Children.Add(customerStack);

                StackLayout dateStack = new StackLayout { Style = GetStyle("StackLayoutStart") };
                // The 140 minimum width lines up the date values when the row is narrow.
                Label dateCaption = new Label
                {
                    MinimumWidthRequest = 140,
                    Style = GetStyle("LableFont"),
                    Text = "Date:",
                    TextColor = Color.Green
                };
                dateStack.Children.Add(dateCaption);
                Label dateLabel = new Label
                {
                    Style = GetStyle("LableFont"),
                    TextColor = Color.Black
                };
                // The converter runs first and the format is applied to its result, giving
                // two-digit day and month and a four-digit year separated by hyphens.
                dateLabel.SetBinding(Label.TextProperty, new Binding("Date",
                    converter: GetConverter("UtcToLocalDateTimeConverter"),
                    stringFormat: "{0:dd-MM-yyyy}"));
                dateStack.Children.Add(dateLabel);
                leftStack.Children.Add(dateStack);

                StackLayout dueDateStack = new StackLayout { Style = GetStyle("StackLayoutStart") };
                Label dueDateCaption = new Label
                {
                    MinimumWidthRequest = 140,
                    Style = GetStyle("LableFont"),
                    Text = "Due Date:",
                    TextColor = Color.Green
                };
                dueDateStack.Children.Add(dueDateCaption);
                Label dueDateLabel = new Label
                {
                    Style = GetStyle("LableFont"),
                    TextColor = Color.Black
                };
                // Same conversion and format as the invoice date, applied to DueDate.
                dueDateLabel.SetBinding(Label.TextProperty, new Binding("DueDate",
                    converter: GetConverter("UtcToLocalDateTimeConverter"),
                    stringFormat: "{0:dd-MM-yyyy}"));
                dueDateStack.Children.Add(dueDateLabel);
                leftStack.Children.Add(dueDateStack);

                leftGrid.Children.Add(leftStack);
                contentGrid.Children.Add(leftGrid);

                // Right side: number, status and amounts
                Grid rightGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(rightGrid, 0);
                Grid.SetColumn(rightGrid, 1);

                StackLayout rightStack = new StackLayout { Orientation = StackOrientation.Vertical };

                StackLayout numberStack = new StackLayout
                {
                    Padding = new Thickness(0, 5, 0, 0),
                    Style = GetStyle("StackLayoutEnd")
                };
                Label numberLabel = new Label
                {
                    Style = GetStyle("LableFont"),
                    TextColor = Color.Black
                };
                numberLabel.SetBinding(Label.TextProperty, new Binding("Number"));
                numberStack.Children.Add(numberLabel);
                // A fixed " - " label sits between the number and the status in the same row.
                Label separatorLabel = new Label
                {
                    Style = GetStyle("LableFont"),
                    Text = " - ",
                    TextColor = Color.Black
                };
                numberStack.Children.Add(separatorLabel);
                Label statusLabel = new Label
                {
                    Style = GetStyle("LableFont"),
                    TextColor = Color.OrangeRed
                };
                // Status is passed through the enum description converter before display, in
                // orange-red to set it apart from the number.
                statusLabel.SetBinding(Label.TextProperty, new Binding("Status",
                    converter: GetConverter("EnumDescriptionConverter")));
                numberStack.Children.Add(statusLabel);
                rightStack.Children.Add(numberStack);

                StackLayout netStack = new StackLayout
                {
                    Spacing = 3,
                    Style = GetStyle("StackLayoutEnd")
                };
                Label netCaption = new Label
                {
                    Style = GetStyle("LableFont"),
                    Text = "Net:",
                    TextColor = Color.Green,
                    VerticalTextAlignment = TextAlignment.End
                };
                netStack.Children.Add(netCaption);
                Label netCurrencyLabel = new Label
                {
                    Style = GetStyle("HeadingLableFont"),
                    TextColor = Color.Black
                };
                // The currency is shown through the local currency converter beside the net
                // amount, in the heading font.
                netCurrencyLabel.SetBinding(Label.TextProperty, new Binding("Currency",
                    converter: GetConverter("LocalCurrencyConverter")));
                netStack.Children.Add(netCurrencyLabel);
                Label netAmountLabel = new Label
                {
                    Style = GetStyle("HeadingLableFont"),
                    TextColor = Color.Black
                };
                // The amount label has no direct text binding; NetAmount goes through
                // DecimalConverter into the behavior's Text property, and the behavior attached to
                // the label handles its text.
                DecimalFormatBehavior netAmountBehavior = new DecimalFormatBehavior();
                netAmountBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("NetAmount",
                    converter: GetConverter("DecimalConverter")));
                netAmountLabel.Behaviors.Add(netAmountBehavior);
                netStack.Children.Add(netAmountLabel);
                rightStack.Children.Add(netStack);

                StackLayout balanceStack = new StackLayout
                {
                    Spacing = 3,
                    Style = GetStyle("StackLayoutEnd")
                };
                // Only the balance row depends on AmountIsVisible; the net row is always shown.
                balanceStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("AmountIsVisible"));
                Label balanceCaption = new Label
                {
                    Style = GetStyle("LableFont"),
                    Text = "Bal:",
                    TextColor = Color.Green
                };
                balanceStack.Children.Add(balanceCaption);
                Label balanceCurrencyLabel = new Label
                {
                    Style = GetStyle("LableFont"),
                    TextColor = Color.Orange
                };
                balanceCurrencyLabel.SetBinding(Label.TextProperty, new Binding("Currency",
                    converter: GetConverter("LocalCurrencyConverter")));
                balanceStack.Children.Add(balanceCurrencyLabel);
                Label balanceAmountLabel = new Label
                {
                    Style = GetStyle("LableFont"),
                    TextColor = Color.Orange
                };
                // A separate behavior instance is made for the balance label, so the two amount
                // labels never share one behavior.
                DecimalFormatBehavior balanceAmountBehavior = new DecimalFormatBehavior();
                balanceAmountBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("BalanceAmount",
                    converter: GetConverter("DecimalConverter")));
                balanceAmountLabel.Behaviors.Add(balanceAmountBehavior);
                balanceStack.Children.Add(balanceAmountLabel);
                rightStack.Children.Add(balanceStack);

                rightGrid.Children.Add(rightStack);
                contentGrid.Children.Add(rightGrid);

                // The nesting is outer grid, frame, padded grid, content grid, with the left and
                // right grids inside; the outer grid's grey background shows around the frame.
                grid.Children.Add(contentGrid);
                frame.Content = grid;
                outerGrid.Children.Add(frame);
                cell.View = outerGrid;

                // A name scope on the cell registers the frame and the grid under "frame" and
                // "grid", so names can be resolved inside each cell without clashing with other
                // rows.
                Xamarin.Forms.Internals.NameScope nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(cell, nameScope);
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("frame", frame);
                // StyleId is filled with the name only when nothing has set it yet, so an existing
                // value is kept.
                if (frame.StyleId == null)
                {
                    frame.StyleId = "frame";
                }
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("grid", grid);
                if (grid.StyleId == null)
                {
                    grid.StyleId = "grid";
                }

                return cell;
            }

            /// <summary>
            /// Searches only the application-level resource dictionary; it returns null when no
            /// application is running or the key is absent.
            /// </summary>
            private static object FindResource(string key)
            {
                object value = null;
                if (Application.Current != null)
                {
                    Application.Current.Resources.TryGetValue(key, out value);
                }
                return value;
            }

            private static Style GetStyle(string key)
            {
                // The as cast returns null when the resource is missing or is not a Style, and the
                // control then keeps its default look.
                return FindResource(key) as Style;
            }

            private static IValueConverter GetConverter(string key)
            {
                // Returns null for a missing key or a resource that is not a converter, in which
                // case the binding uses the value without conversion.
                return FindResource(key) as IValueConverter;
            }
        }
    }
}
