/*
 * Builds, in code, the list-row template for the payment items on the customer payment posting
 * page, and looks up the styles and converters that template needs. Each time the returned
 * DataTemplate needs a row, its factory creates a new ViewCell. The cell holds an outer grid with
 * a framed, two-column card: account, instrument and amount on the left, and payment mode plus a
 * validation marker on the right. Every binding path is relative to the item set as the cell's
 * BindingContext. Resource lookups go through GetTemplateResource, which checks the page's
 * dictionary first and then the application's, so each key must exist in one of them before the
 * first row is built.
 */
using System;
using LorroTix.Behaviors;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services;
using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerPaymentPostView : ContentPage
    {
        /// <summary>
        /// The lambda runs once for each cell created, not once for each call to this method. So
        /// each row gets its own controls, behavior instance and name scope, and the resource
        /// lookups inside it are repeated for every row.
        /// </summary>
        private DataTemplate CreatePaymentItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var itemGrid = new Grid
                {
                    Padding = new Thickness(2),
                    BackgroundColor = Color.Transparent
                };
                // TwoWay lets the item's IsEnabled decide whether the whole row, frame included,
                // accepts input. It also writes any change made on the grid back to the item.
                itemGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

                // The 10-unit top margin puts vertical space between cards, and HasShadow is true
                // only on Android, iOS and UWP.
                var frame = new Frame
                {
                    Margin = new Thickness(1, 10, 1, 1),
                    Padding = new Thickness(1),
                    CornerRadius = 2,
                    HasShadow = Device.RuntimePlatform == Device.Android
                        || Device.RuntimePlatform == Device.iOS
                        || Device.RuntimePlatform == Device.UWP,
                    StyleId = "frame"
                };
                // The card's outline color follows the item's BorderColor, so the item can recolor
                // the border without touching the view.
                frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.TwoWay));

                var contentGrid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    RowSpacing = 0,
                    StyleId = "grid"
                };
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var rowGrid = new Grid { RowSpacing = 0 };
                // Two equal star columns give the details side and the status side half the card
                // width each.
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var leftGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(leftGrid, 0);
                Grid.SetColumn(leftGrid, 0);
                leftGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var detailsStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(detailsStack, 0);
                Grid.SetColumn(detailsStack, 0);

                var headingStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var headingLabel = new Label { Style = (Style)GetTemplateResource("HeadingLableFont") };
                var headingText = new FormattedString();
                // The account name and instrument number share one label as adjacent spans with
                // nothing between them, so a name North and an instrument 7 render as North7.
                var accountSpan = new Span();
                accountSpan.SetBinding(Span.TextProperty, new Binding("Account.Name"));
                headingText.Spans.Add(accountSpan);
                var instrumentSpan = new Span();
                instrumentSpan.SetBinding(Span.TextProperty, new Binding("InstrumentNumber"));
                headingText.Spans.Add(instrumentSpan);
                headingLabel.FormattedText = headingText;
                headingStack.Children.Add(headingLabel);
                detailsStack.Children.Add(headingStack);

                var amountStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var amountCaption = new Label
                {
                    Style = (Style)GetTemplateResource("LableFont"),
                    Text = "Amount:",
                    TextColor = Color.Green
                };
                amountStack.Children.Add(amountCaption);

                var amountLabel = new Label
                {
                    Style = (Style)GetTemplateResource("LableFont"),
                    TextColor = Color.Black
                };
                // The amount reaches the label only through this behavior. The DecimalConverter
                // output is bound to the behavior's Text property, not the label's Text, and the
                // behavior is then attached to the label.
                var amountFormat = new DecimalFormatBehavior();
                amountFormat.SetBinding(DecimalFormatBehavior.TextProperty,
                    new Binding("Amount", converter: (IValueConverter)GetTemplateResource("DecimalConverter")));
                amountLabel.Behaviors.Add(amountFormat);
                amountStack.Children.Add(amountLabel);
                detailsStack.Children.Add(amountStack);

                leftGrid.Children.Add(detailsStack);
                rowGrid.Children.Add(leftGrid);

                // EndAndExpand with Start vertical alignment pins the status block to the
                // top-right of column 1.
                var rightGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(rightGrid, 0);
                Grid.SetColumn(rightGrid, 1);

                var statusStack = new StackLayout { Orientation = StackOrientation.Vertical };

                var modeStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var modeLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = (Style)GetTemplateResource("LableFont")
                };
                // EnumDescriptionConverter turns the PaymentMode value into the text shown in
                // bold.
                modeLabel.SetBinding(Label.TextProperty,
                    new Binding("PaymentMode", converter: (IValueConverter)GetTemplateResource("EnumDescriptionConverter")));
                modeStack.Children.Add(modeLabel);
                statusStack.Children.Add(modeStack);

                var errorStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var errorLabel = new Label();
                // The fixed red text is visible only while the item's DisplayError is true.
                errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
                errorLabel.Style = (Style)GetTemplateResource("LableFont");
                errorLabel.Text = "Validation Error";
                errorLabel.TextColor = Color.Red;
                errorStack.Children.Add(errorLabel);
                statusStack.Children.Add(errorStack);

                rightGrid.Children.Add(statusStack);
                rowGrid.Children.Add(rightGrid);

                contentGrid.Children.Add(rowGrid);
                frame.Content = contentGrid;
                itemGrid.Children.Add(frame);

                // The name scope lets code holding the cell find the frame and content grid under
                // the names frame and grid, the same strings set as their StyleId values.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("frame", frame);
                ((INameScope)nameScope).RegisterName("grid", contentGrid);

                cell.View = itemGrid;
                return cell;
            });
        }

        /// <summary>
        /// For the same key, page-level Resources take precedence over application-level ones. If
        /// neither has the key, the application dictionary's indexer throws KeyNotFoundException
        /// instead of returning null, so the cast at the call site never runs.
        /// </summary>
        private object GetTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
