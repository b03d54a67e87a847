/*
 * Builds, in code, the ViewCell used as the payment-line template on the vendor payment form page.
 * Each cell nests an outer grid, a frame, a padded content grid and a two-column row grid. The
 * left column shows the account name and document number as one formatted heading, with the amount
 * below it. The right column shows the payment mode and a validation error label. Every value
 * comes from bindings on the cell's binding context, and styles and converters are looked up by
 * key through FindTemplateResource.
 */
using LorroTix.Behaviors;
using LorroTix.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views {
    public partial class VendorPaymentFormView : ContentPage {
        private ViewCell LoadPaymentItemTemplate() {
            var cell = new ViewCell();
            // Each call creates its own scope, so the "frame" and "grid" names registered below
            // stay separate between cells built from this template.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);

            var outerGrid = new Grid {
                Padding = new Thickness(2),
                BackgroundColor = Color.Transparent
            };
            // The item's IsEnabled value drives the outer grid that wraps the whole cell.
            outerGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

            var frame = new Frame {
                Margin = new Thickness(1, 10, 1, 1),
                Padding = new Thickness(1),
                CornerRadius = 2f,
                HasShadow = Device.RuntimePlatform == Device.Android
                    || Device.RuntimePlatform == Device.iOS
                    || Device.RuntimePlatform == Device.UWP
            };
            frame.SetBinding(Frame.BorderColorProperty, new Binding("BorderColor", BindingMode.TwoWay));
            ((INameScope)nameScope).RegisterName("frame", frame);
            // The registered name is copied into StyleId only when no StyleId is set yet, so an
            // existing one is kept.
            if (frame.StyleId == null) {
                frame.StyleId = "frame";
            }

            var contentGrid = new Grid {
                Padding = new Thickness(10, 10, 10, 10),
                RowSpacing = 0
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            ((INameScope)nameScope).RegisterName("grid", contentGrid);
            if (contentGrid.StyleId == null) {
                contentGrid.StyleId = "grid";
            }

            var rowGrid = new Grid {
                RowSpacing = 0
            };
            // Two star columns split the row width equally between the left and right blocks.
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Left column: account, instrument number and amount
            var leftGrid = new Grid {
                VerticalOptions = LayoutOptions.Center
            };
            // These attached values place leftGrid in column 0 of rowGrid. rightGrid uses column
            // 1.
            Grid.SetRow(leftGrid, 0);
            Grid.SetColumn(leftGrid, 0);
            leftGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var leftStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(leftStack, 0);
            Grid.SetColumn(leftStack, 0);

            var titleStack = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var titleLabel = new Label {
                Style = (Style)FindTemplateResource("HeadingLableFont")
            };
            var title = new FormattedString();
            var accountSpan = new Span();
            // The two spans are joined with no separator. For example, account "A" and number "17"
            // render as "A17".
            accountSpan.SetBinding(Span.TextProperty, new Binding("Account.Name"));
            title.Spans.Add(accountSpan);
            var instrumentSpan = new Span();
            instrumentSpan.SetBinding(Span.TextProperty, new Binding("DocumentNumber"));
            title.Spans.Add(instrumentSpan);
            titleLabel.FormattedText = title;
            titleStack.Children.Add(titleLabel);
            leftStack.Children.Add(titleStack);

            var amountStack = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var amountCaption = new Label {
                Style = (Style)FindTemplateResource("LableFont"),
                Text = "Amount:",
                TextColor = Color.Green
            };
            amountStack.Children.Add(amountCaption);

            var amountLabel = new Label {
                Style = (Style)FindTemplateResource("LableFont"),
                TextColor = Color.Black
            };
            // The amount never goes to the label's Text directly. The converted Amount is bound to
            // the behavior's TextProperty, and the behavior is attached to the label.
            var amountBehavior = new DecimalFormatBehavior();
            amountBehavior.SetBinding(DecimalFormatBehavior.TextProperty,
                new Binding("Amount", converter: (IValueConverter)FindTemplateResource("DecimalConverter")));
            amountLabel.Behaviors.Add(amountBehavior);
            amountStack.Children.Add(amountLabel);
            leftStack.Children.Add(amountStack);

            leftGrid.Children.Add(leftStack);
            rowGrid.Children.Add(leftGrid);

            // Right column: payment mode and validation error
            var rightGrid = new Grid {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(rightGrid, 0);
            Grid.SetColumn(rightGrid, 1);

            var rightStack = new StackLayout {
                Orientation = StackOrientation.Vertical
            };
            var paymentModeStack = new StackLayout {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var paymentModeLabel = new Label {
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.WordWrap
            };
            paymentModeLabel.SetBinding(Label.TextProperty,
                new Binding("PaymentMode", converter: (IValueConverter)FindTemplateResource("EnumDescriptionConverter")));
            // The style is applied after Bold and WordWrap are set, but those locally set values
            // still take precedence over any style setters for the same properties.
            paymentModeLabel.Style = (Style)FindTemplateResource("LableFont");
            paymentModeStack.Children.Add(paymentModeLabel);
            rightStack.Children.Add(paymentModeStack);

            var errorLabel = new Label();
            // The message text is fixed. Only its visibility follows the item's DisplayError.
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
            errorLabel.Style = (Style)FindTemplateResource("LableFont");
            errorLabel.Text = "Validation Error";
            errorLabel.TextColor = Color.Red;
            rightStack.Children.Add(errorLabel);

            rightGrid.Children.Add(rightStack);
            rowGrid.Children.Add(rightGrid);

            contentGrid.Children.Add(rowGrid);
            frame.Content = contentGrid;
            outerGrid.Children.Add(frame);
            // The view is attached only after the whole tree is assembled, and each call returns a
            // new cell.
            cell.View = outerGrid;
            return cell;
        }

        /// <summary>
        /// Looks in the page's own Resources first and falls back to the application's resources.
        /// If the key is missing from both, the application dictionary's indexer throws. Callers
        /// cast the result, so a value of the wrong type fails at the cast.
        /// </summary>
        private object FindTemplateResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
