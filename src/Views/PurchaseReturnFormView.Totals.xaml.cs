/*
 * Builds, in code, the totals summary cell of the purchase return form: gross, discount, tax,
 * round-off and net rows stacked inside a grid, a frame and a grey outer grid. CreateSummaryCell
 * composes the rows from shared factories. CreateAmountLabel and CreateAmountEntry bind amounts
 * through the "DecimalConverter" resource, and CreateValidatedInputLayout wraps an input so it
 * shows that property's validation errors. FindConverter resolves every converter, looking in the
 * page's resources first and then the application's. None of the bindings name a source, so all
 * paths resolve against the BindingContext the cell inherits, which must expose PurchaseReturn,
 * the change commands, IsEnabled, ShowExchangeRate and the currency codes.
 */
using LorroTix.Behaviors;
using LorroTix.Helper;
using LorroTix.Models;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class PurchaseReturnFormView : ContentPage
    {
        /// <summary>
        /// Returns a ViewCell whose rows are added top to bottom in display order. Negative top
        /// margins on the discount and round-off rows pull them up, and their captions get an
        /// 8-unit top margin so the text lines up with the taller input layouts beside it.
        /// </summary>
        private ViewCell CreateSummaryCell()
        {
            var totalsLayout = new StackLayout { Orientation = StackOrientation.Vertical };

            // Gross
            var grossLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(grossLayout, 0);
            var grossCaption = CreateCaptionLabel("Gross: ");
            Grid.SetColumn(grossCaption, 0);
            grossLayout.Children.Add(grossCaption);
            var grossAmount = CreateAmountLabel("PurchaseReturn.GrossAmount");
            Grid.SetColumn(grossAmount, 1);
            grossLayout.Children.Add(grossAmount);
            totalsLayout.Children.Add(grossLayout);

            // Discount
            var discountLayout = new StackLayout
            {
                Margin = new Thickness(0, -7, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(discountLayout, 1);
            var discountCaption = CreateCaptionLabel("Discount: ");
            discountCaption.Margin = new Thickness(0, 8, 0, 0);
            Grid.SetColumn(discountCaption, 0);
            discountLayout.Children.Add(discountCaption);

            var discountInputs = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(discountInputs, 1);

            // The percent entry raises PercentChangeCommand on every TextChanged, so the command
            // runs per keystroke. The amount entry below uses Unfocused, so its command runs only
            // once the user leaves the field.
            var percentEntry = CreateAmountEntry(new Thickness(7, 0, 0, 0), "Percent", "PurchaseReturn.DiscountPercent", 80, "PercentChangeCommand", "TextChanged");
            percentEntry.HorizontalOptions = LayoutOptions.EndAndExpand;
            // Enabled state follows the context's IsEnabled, so both discount fields lock together
            // with the rest of the form.
            percentEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
            percentEntry.Keyboard = Keyboard.Numeric;
            percentEntry.PlaceholderColor = Color.Black;
            // The property name "DiscountPercent" selects the ValidationErrors entry shown beneath
            // this field.
            discountInputs.Children.Add(CreateValidatedInputLayout("DiscountPercent", percentEntry));

            var amountEntry = CreateAmountEntry(new Thickness(0, 0, -15, 0), "Amount", "PurchaseReturn.DiscountAmount", 83, "AmountChangeCommand", "Unfocused");
            amountEntry.HorizontalOptions = LayoutOptions.EndAndExpand;
            amountEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
            amountEntry.Keyboard = Keyboard.Numeric;
            amountEntry.PlaceholderColor = Color.Black;
            discountInputs.Children.Add(CreateValidatedInputLayout("DiscountAmount", amountEntry));

            discountLayout.Children.Add(discountInputs);
            totalsLayout.Children.Add(discountLayout);

            // Tax
            var taxLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(taxLayout, 2);
            var taxCaption = CreateCaptionLabel("Tax: ");
            Grid.SetColumn(taxCaption, 0);
            taxLayout.Children.Add(taxCaption);
            var taxAmount = CreateAmountLabel("PurchaseReturn.TaxAmount");
            Grid.SetColumn(taxAmount, 1);
            taxLayout.Children.Add(taxAmount);
            totalsLayout.Children.Add(taxLayout);

            // Empty row with no children, added between tax and round-off.
            var spacerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(spacerLayout, 3);
            totalsLayout.Children.Add(spacerLayout);

            // Round off
            var roundOffLayout = new StackLayout
            {
                Margin = new Thickness(0, -4, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(roundOffLayout, 4);
            var roundOffCaption = CreateCaptionLabel("Round Off: ");
            roundOffCaption.Margin = new Thickness(0, 8, 0, 0);
            Grid.SetColumn(roundOffCaption, 0);
            roundOffLayout.Children.Add(roundOffCaption);

            var roundOffInputs = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(roundOffInputs, 1);
            // Here IsEnabled is bound on the container rather than on the entry, so the whole
            // round-off input is disabled with the form.
            roundOffInputs.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

            var roundOffEntry = CreateAmountEntry(new Thickness(0, 0, -5, 0), "Round Off", "PurchaseReturn.ManualRoundOff", 170, "RoundOffChangeCommand", "Unfocused");
            roundOffEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The numeric keyboard is used only on Android; every other platform gets the default
            // keyboard for this field.
            roundOffEntry.Keyboard = Device.RuntimePlatform == Device.Android ? Keyboard.Numeric : Keyboard.Default;
            roundOffEntry.PlaceholderColor = Color.DarkGray;
            var roundOffInputLayout = CreateValidatedInputLayout("ManualRoundOff", roundOffEntry);
            roundOffInputLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            roundOffInputs.Children.Add(roundOffInputLayout);

            roundOffLayout.Children.Add(roundOffInputs);
            totalsLayout.Children.Add(roundOffLayout);

            // Net in the vendor's currency
            var foreignNetLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            // The vendor-currency net row and the separator below it are both shown only while
            // ShowExchangeRate is true.
            foreignNetLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));
            var foreignNetCaption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                TextColor = Color.Green
            };
            // The caption takes the vendor's currency code, e.g. "EUR" gives "Net (EUR):", while
            // the net caption further down uses the context's own CurrencyCode.
            foreignNetCaption.SetBinding(Label.TextProperty, new Binding("SelectedVendor.CurrencyCode", stringFormat: "Net ({0}):"));
            foreignNetLayout.Children.Add(foreignNetCaption);
            foreignNetLayout.Children.Add(CreateAmountLabel("PurchaseReturn.NetInForgienCurrency"));
            totalsLayout.Children.Add(foreignNetLayout);

            var separatorLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var separator = new BoxView
            {
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 162,
                Color = Color.DarkGray
            };
            separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));
            separatorLayout.Children.Add(separator);
            totalsLayout.Children.Add(separatorLayout);

            // Net
            var netLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            var netCaption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                TextColor = Color.Green
            };
            Grid.SetColumn(netCaption, 0);
            netCaption.SetBinding(Label.TextProperty, new Binding("CurrencyCode", stringFormat: "Net ({0}):"));
            netLayout.Children.Add(netCaption);

            var netAmount = CreateAmountLabel("PurchaseReturn.NetAmount");
            netAmount.FontAttributes = FontAttributes.Bold;
            Grid.SetColumn(netAmount, 1);
            // The read-only net label is wrapped in a validated layout, so errors recorded under
            // "NetAmount" still appear on the form even though the user cannot type here.
            var netInputLayout = CreateValidatedInputLayout("NetAmount", netAmount);
            netInputLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            netLayout.Children.Add(netInputLayout);
            totalsLayout.Children.Add(netLayout);

            // A single star-sized row and column hold the totals stack. EndAndExpand pushes the
            // block to the lower right of the available space.
            var innerGrid = new Grid
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            innerGrid.Children.Add(totalsLayout);

            var frame = new Frame
            {
                Margin = new Thickness(1),
                Padding = new Thickness(1),
                CornerRadius = 2,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = innerGrid
            };

            // The light grey outer grid, set against the frame's 1-unit margin, makes a thin
            // border around the totals.
            var outerGrid = new Grid
            {
                Margin = new Thickness(0, 13, 0, 0),
                BackgroundColor = Color.FromRgb(240, 240, 240),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            outerGrid.Children.Add(frame);

            return new ViewCell { View = outerGrid };
        }

        private static Label CreateCaptionLabel(string text)
        {
            return new Label
            {
                FontSize = 12,
                Text = text,
                TextColor = Color.Green
            };
        }

        /// <summary>
        /// The label's text is not bound directly. The path is bound TwoWay, through
        /// DecimalConverter, to the DecimalFormatBehavior's Text property, and the behavior is
        /// attached to the label.
        /// </summary>
        private Label CreateAmountLabel(string path)
        {
            var label = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black
            };
            var format = new DecimalFormatBehavior();
            format.SetBinding(DecimalFormatBehavior.TextProperty, new Binding(path, BindingMode.TwoWay, FindConverter("DecimalConverter")));
            label.Behaviors.Add(format);
            return label;
        }

        /// <summary>
        /// Width and margin vary per caller: 80 and 83 for the discount fields, 170 for round-off.
        /// The text binding is TwoWay through DecimalConverter, so edits are converted back before
        /// they reach the bound property.
        /// </summary>
        private Entry CreateAmountEntry(Thickness margin, string placeholder, string path, double width, string commandPath, string eventName)
        {
            var entry = new Entry
            {
                Margin = margin,
                BackgroundColor = Color.White,
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.End,
                Placeholder = placeholder,
                TextColor = Color.Black,
                WidthRequest = width
            };
            entry.SetBinding(Entry.TextProperty, new Binding(path, BindingMode.TwoWay, FindConverter("DecimalConverter")));

            // Attaches a behavior that links the event named by eventName (e.g. "TextChanged" or
            // "Unfocused") to the command found at commandPath on the binding context.
            var command = new EventToCommandBehavior();
            command.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            command.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
            entry.Behaviors.Add(command);
            return entry;
        }

        private SfTextInputLayout CreateValidatedInputLayout(string propertyName, View inputView)
        {
            var layout = new SfTextInputLayout();
            layout.SetValue(SfTextInputLayout.ContainerBackgroundColorProperty, Color.White);
            layout.SetValue(SfTextInputLayout.ErrorColorProperty, Color.Red);
            layout.SetValue(SfTextInputLayout.FocusedColorProperty, Color.Red);

            // Indexer path into the error collection, e.g. "DiscountAmount" gives
            // "PurchaseReturn.ValidationErrors[DiscountAmount]". The same path feeds two bindings:
            // one converter picks the error text and the other decides whether HasError is set.
            string errorsPath = "PurchaseReturn.ValidationErrors[" + propertyName + "]";
            layout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding(errorsPath, converter: FindConverter("FirstValidationErrorConverter")));
            layout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding(errorsPath, converter: FindConverter("ValidPropertyConverter")));

            // The input view is set last, after colors and error bindings are in place.
            layout.SetValue(SfTextInputLayout.InputViewProperty, inputView);
            return layout;
        }

        /// <summary>
        /// Page-level resources win over application-level ones with the same key. If the key is
        /// found in neither, the application dictionary's indexer throws. A found resource that is
        /// not an IValueConverter fails the cast with InvalidCastException.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return (IValueConverter)value;
            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
