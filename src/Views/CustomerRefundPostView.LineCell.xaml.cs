/*
 * Builds the list cell for one refund line in code: a padded, transparent root grid holds a
 * bordered frame, and a two-column grid inside it shows the account name, document number and
 * amount on the left and the payment mode plus a validation-error label on the right.
 * LoadDataTemplate creates every element first, registers two names in a scope attached to the
 * cell, then sets properties and bindings and nests the children from the innermost up before
 * returning the cell. Styles and converters come from FindResource, which reads only
 * application-level resources, so those keys must exist before the template loads. No binding sets
 * a source, so each one resolves against the cell's binding context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using LorroTix.Behaviors;
using LorroTix.Controls;

namespace LorroTix.Views
{
    public partial class CustomerRefundPostView : ContentPage
    {
        private sealed partial class RefundItemTemplate
        {
            /// <summary>
            /// Each call builds a fresh tree, so every row gets its own element instances, and a
            /// missing resource key makes this call throw.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();
                var rootGrid = new Grid();
                var frame = new Frame();
                var grid = new Grid();
                var contentGrid = new Grid();
                var detailGrid = new Grid();
                var detailStack = new StackLayout();
                var headingStack = new StackLayout();
                var headingLabel = new Label();
                var accountSpan = new Span();
                var instrumentSpan = new Span();
                var headingText = new FormattedString();
                var amountStack = new StackLayout();
                var amountCaptionLabel = new Label();
                var amountLabel = new Label();
                var amountBehavior = new DecimalFormatBehavior();
                var statusGrid = new Grid();
                var statusStack = new StackLayout();
                var paymentModeStack = new StackLayout();
                var paymentModeLabel = new Label();
                var errorStack = new StackLayout();
                var errorLabel = new Label();

                // Attaching the scope to the cell keeps the names "frame" and "grid" local to this
                // cell, so every row can register the same names without clashing.
                var nameScope = new NameScope();
                NameScope.SetNameScope(viewCell, nameScope);
                ((INameScope)nameScope).RegisterName("frame", frame);
                // The registered name is copied into StyleId only while StyleId is still null, so
                // an existing StyleId is kept.
                if (frame.StyleId == null)
                {
                    frame.StyleId = "frame";
                }
                ((INameScope)nameScope).RegisterName("grid", grid);
                if (grid.StyleId == null)
                {
                    grid.StyleId = "grid";
                }

                rootGrid.Padding = new Thickness(2);
                rootGrid.BackgroundColor = Color.Transparent;
                // The binding is two-way, so a change to the root grid's IsEnabled is written back
                // to the item's IsEnabled property.
                rootGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

                frame.Margin = new Thickness(1, 10, 1, 1);
                frame.Padding = new Thickness(1);
                frame.CornerRadius = 2f;
                // Only these three platform values get a shadow; any other RuntimePlatform value
                // leaves HasShadow false.
                frame.HasShadow = Device.RuntimePlatform == Device.Android
                    || Device.RuntimePlatform == Device.iOS
                    || Device.RuntimePlatform == Device.UWP;
                frame.SetBinding(Frame.BorderColorProperty, new Binding("BorderColor", BindingMode.TwoWay));

                grid.Padding = new Thickness(10, 10, 10, 10);
                grid.RowSpacing = 0;
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                contentGrid.RowSpacing = 0;
                // The two star columns split the width equally, with the details in column 0 and
                // the status block in column 1.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                Grid.SetRow(detailGrid, 0);
                Grid.SetColumn(detailGrid, 0);
                detailGrid.VerticalOptions = LayoutOptions.Center;
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                Grid.SetRow(detailStack, 0);
                Grid.SetColumn(detailStack, 0);
                detailStack.Orientation = StackOrientation.Vertical;
                detailStack.VerticalOptions = LayoutOptions.FillAndExpand;

                headingStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                headingStack.Orientation = StackOrientation.Horizontal;

                headingLabel.Style = (Style)FindResource("HeadingLableFont");
                // The spans are joined with no separator text between them, so a name "North" and
                // a document number "42" render as "North42".
                accountSpan.SetBinding(Span.TextProperty, new Binding("Account.Name"));
                headingText.Spans.Add(accountSpan);
                instrumentSpan.SetBinding(Span.TextProperty, new Binding("DocumentNumber"));
                headingText.Spans.Add(instrumentSpan);
                headingLabel.FormattedText = headingText;
                headingStack.Children.Add(headingLabel);
                detailStack.Children.Add(headingStack);

                amountStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                amountStack.Orientation = StackOrientation.Horizontal;

                amountCaptionLabel.Style = (Style)FindResource("LableFont");
                amountCaptionLabel.Text = "Amount:";
                amountCaptionLabel.TextColor = Color.Green;
                amountStack.Children.Add(amountCaptionLabel);

                amountLabel.Style = (Style)FindResource("LableFont");
                amountLabel.TextColor = Color.Black;
                // The converted amount is bound to the behavior's TextProperty, not to the label's
                // Text; the label itself gets no Text binding here.
                amountBehavior.SetBinding(DecimalFormatBehavior.TextProperty,
                    new Binding("Amount", converter: (IValueConverter)FindResource("DecimalConverter")));
                amountLabel.Behaviors.Add(amountBehavior);
                amountStack.Children.Add(amountLabel);
                detailStack.Children.Add(amountStack);

                detailGrid.Children.Add(detailStack);
                contentGrid.Children.Add(detailGrid);

                Grid.SetRow(statusGrid, 0);
                Grid.SetColumn(statusGrid, 1);
                // The status block sits at the top of column 1 rather than centred like the detail
                // block in column 0.
                statusGrid.HorizontalOptions = LayoutOptions.EndAndExpand;
                statusGrid.VerticalOptions = LayoutOptions.Start;

                statusStack.Orientation = StackOrientation.Vertical;

                paymentModeStack.HorizontalOptions = LayoutOptions.EndAndExpand;
                paymentModeStack.Orientation = StackOrientation.Horizontal;

                paymentModeLabel.FontAttributes = FontAttributes.Bold;
                paymentModeLabel.LineBreakMode = LineBreakMode.WordWrap;
                // The raw PaymentMode value goes through EnumDescriptionConverter before it
                // reaches the label text.
                paymentModeLabel.SetBinding(Label.TextProperty,
                    new Binding("PaymentMode", converter: (IValueConverter)FindResource("EnumDescriptionConverter")));
                paymentModeLabel.Style = (Style)FindResource("LableFont");
                paymentModeStack.Children.Add(paymentModeLabel);

                errorStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                errorStack.Orientation = StackOrientation.Horizontal;

                // The error label always shows the same fixed text and is visible only while the
                // item's DisplayError is true.
                errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
                errorLabel.Style = (Style)FindResource("LableFont");
                errorLabel.Text = "Validation Error";
                errorLabel.TextColor = Color.Red;
                errorStack.Children.Add(errorLabel);
                // Nesting the error stack inside the horizontal payment-mode stack places the
                // error text on the same row, to the right of the payment mode.
                paymentModeStack.Children.Add(errorStack);

                statusStack.Children.Add(paymentModeStack);
                statusGrid.Children.Add(statusStack);
                contentGrid.Children.Add(statusGrid);

                // The inner containers are already filled at this point, so these last steps
                // attach each finished level to its parent up to the cell.
                grid.Children.Add(contentGrid);
                frame.Content = grid;
                rootGrid.Children.Add(frame);
                viewCell.View = rootGrid;
                return viewCell;
            }

            /// <summary>
            /// Looks up a resource in the application resources.
            /// </summary>
            private object FindResource(string key)
            {
                // The null checks on Current and Resources make a lookup with no application fall
                // through to the KeyNotFoundException. Resources on the page or on an element are
                // never consulted.
                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
