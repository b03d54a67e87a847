/*
 * Builds the cell that shows one refund line: a padded, transparent grid holds an outlined frame,
 * and inside it a two-column grid shows the account name, instrument number and amount on the
 * left, and the payment mode and a validation error on the right. The bindings are given no source
 * here, so they resolve against the BindingContext the cell receives and passes down its tree.
 * Styles and converters are fetched from application resources by key when the cell is built, so
 * those keys must already be loaded by then. The name scope on the cell lets "frame" and "grid" be
 * found by name.
 */
namespace LorroTix.Views
{
    using System;

    using LorroTix.Behaviors;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    public partial class VendorRefundFormView : ContentPage
    {
        private sealed partial class RefundLineTemplate
        {
            /// <summary>
            /// Each call builds a new element tree with its own name scope and returns it, so no
            /// view is shared between the cells it produces.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var cellGrid = new Grid();
                var frame = new Frame();
                var grid = new Grid();
                var contentGrid = new Grid();

                var nameScope = new NameScope();
                // The scope is attached to this cell only, so the same names can be registered
                // again in every cell without clashing.
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("frame", frame);
                // StyleId is filled with the registered name only when nothing has set it already.
                if (frame.StyleId == null)
                {
                    frame.StyleId = "frame";
                }
                ((INameScope)nameScope).RegisterName("grid", grid);
                if (grid.StyleId == null)
                {
                    grid.StyleId = "grid";
                }

                cellGrid.Padding = new Thickness(2);
                cellGrid.BackgroundColor = Color.Transparent;
                // TwoWay means the item's IsEnabled drives the whole cell, and a change made to
                // the grid is written back to the source property.
                cellGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

                frame.Margin = new Thickness(1, 10, 1, 1);
                frame.Padding = new Thickness(1);
                frame.CornerRadius = 2f;
                // The shadow is turned off on macOS only and kept on every other platform.
                frame.HasShadow = Device.RuntimePlatform != Device.macOS;
                // The outline colour follows the item's BorderColor, so each line can be outlined
                // differently.
                frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.TwoWay));

                grid.Padding = new Thickness(10, 10, 10, 10);
                grid.RowSpacing = 0d;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                contentGrid.RowSpacing = 0d;
                // Two star columns split the width evenly; for example, 320 units of inner width
                // give 160 to each side.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Left column: account, instrument number and amount
                var leftGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                // Row and column are attached values, so they take effect only once leftGrid is
                // added to contentGrid further down.
                Grid.SetRow(leftGrid, 0);
                Grid.SetColumn(leftGrid, 0);
                leftGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var leftStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(leftStack, 0);
                Grid.SetColumn(leftStack, 0);

                var headingStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                var headingLabel = new Label();
                // The key must be spelled exactly as it is in the resources, because FindResource
                // throws for a missing key rather than returning null.
                headingLabel.Style = (Style)FindResource("HeadingLableFont");
                var formattedText = new FormattedString();
                var accountSpan = new Span();
                // The two spans are drawn one after the other with no separator added between
                // them, so any spacing must come from the bound values.
                accountSpan.SetBinding(Span.TextProperty, new Binding("Account.Name"));
                formattedText.Spans.Add(accountSpan);
                var instrumentSpan = new Span();
                instrumentSpan.SetBinding(Span.TextProperty, new Binding("InstrumentNumber"));
                formattedText.Spans.Add(instrumentSpan);
                headingLabel.FormattedText = formattedText;
                headingStack.Children.Add(headingLabel);
                leftStack.Children.Add(headingStack);

                var amountStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                var amountCaptionLabel = new Label();
                amountCaptionLabel.Style = (Style)FindResource("LableFont");
                amountCaptionLabel.Text = "Amount:";
                amountCaptionLabel.TextColor = Color.Green;
                amountStack.Children.Add(amountCaptionLabel);

                var amountLabel = new Label();
                amountLabel.Style = (Style)FindResource("LableFont");
                amountLabel.TextColor = Color.Black;
                var amountBehavior = new DecimalFormatBehavior();
                // Amount goes through DecimalConverter into the behavior's Text property rather
                // than into Label.Text, so any text the label shows depends on that behavior.
                amountBehavior.SetBinding(DecimalFormatBehavior.TextProperty,
                    new Binding("Amount", converter: (IValueConverter)FindResource("DecimalConverter")));
                amountLabel.Behaviors.Add(amountBehavior);
                amountStack.Children.Add(amountLabel);
                leftStack.Children.Add(amountStack);

                leftGrid.Children.Add(leftStack);
                contentGrid.Children.Add(leftGrid);

                // Right column: payment mode and validation error
                var rightGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(rightGrid, 0);
                // Column 1 puts this block on the right, and EndAndExpand pushes it against the
                // far edge of its column.
                Grid.SetColumn(rightGrid, 1);

                var rightStack = new StackLayout { Orientation = StackOrientation.Vertical };

                var paymentModeStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                var paymentModeLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                paymentModeLabel.Style = (Style)FindResource("LableFont");
                paymentModeLabel.SetBinding(Label.TextProperty,
                    new Binding("PaymentMode", converter: (IValueConverter)FindResource("EnumDescriptionConverter")));
                paymentModeStack.Children.Add(paymentModeLabel);
                rightStack.Children.Add(paymentModeStack);

                var errorStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                var errorLabel = new Label();
                // The label's text is fixed; only its visibility changes, shown while DisplayError
                // is true and hidden while it is false.
                errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
                errorLabel.Style = (Style)FindResource("LableFont");
                errorLabel.Text = "Validation Error";
                errorLabel.TextColor = Color.Red;
                errorStack.Children.Add(errorLabel);
                rightStack.Children.Add(errorStack);

                rightGrid.Children.Add(rightStack);
                contentGrid.Children.Add(rightGrid);

                // The parts are joined from the inside out, and the finished tree becomes the
                // cell's View only at the last step.
                grid.Children.Add(contentGrid);
                frame.Content = grid;
                cellGrid.Children.Add(frame);
                cell.View = cellGrid;
                return cell;
            }

            /// <summary>
            /// Looks up a resource by key in the application-wide dictionary, whose indexer throws
            /// KeyNotFoundException for a missing key.
            /// </summary>
            private object FindResource(string key)
            {
                // The lookup runs against Application.Current each time it is called, so the
                // application and its resources must exist before a cell is built.
                return Application.Current.Resources[key];
            }
        }
    }
}
