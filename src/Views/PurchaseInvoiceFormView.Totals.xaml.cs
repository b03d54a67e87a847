/*
 * Builds the purchase invoice's totals panel in code as one ViewCell, with gross, discount, tax,
 * round-off, an optional vendor-currency net and the net rows stacked top to bottom inside a
 * framed grid. Read-only amounts are Labels carrying a DecimalFormatBehavior whose Text is bound
 * two-way through the DecimalConverter. Editable amounts are Entries bound the same way and
 * wrapped in SfTextInputLayout containers that read their error state from
 * PurchaseInvoice.ValidationErrors by property name. Edits reach the view model through
 * EventToCommandBehavior commands, and every converter is resolved by resource key while the cell
 * is being built.
 */
using Xamarin.Forms;
using Syncfusion.XForms.TextInputLayout;
using LorroTix.Behaviors;

namespace LorroTix.Views
{
    public partial class PurchaseInvoiceFormView : ContentPage
    {
        /// <summary>
        /// Builds the rows in display order into totalsStack, then wraps that stack in contentGrid,
        /// a rounded Frame and outerGrid. Each call returns a new, independent tree of views.
        /// </summary>
        private ViewCell CreateTotalsCell()
        {
            // Rows appear in the order they are added below, so reordering the Add calls reorders
            // the panel.
            var totalsStack = new StackLayout { Orientation = StackOrientation.Vertical };

            // Gross
            var grossStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(grossStack, 0);
            var grossCaption = CreateCaptionLabel("Gross: ");
            Grid.SetColumn(grossCaption, 0);
            grossStack.Children.Add(grossCaption);
            grossStack.Children.Add(CreateAmountLabel("PurchaseInvoice.GrossAmount"));
            totalsStack.Children.Add(grossStack);

            // Discount
            var discountStack = new StackLayout
            {
                Margin = new Thickness(0, -7, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(discountStack, 1);
            var discountCaption = CreateCaptionLabel("Discount: ");
            Grid.SetColumn(discountCaption, 0);
            discountCaption.Margin = new Thickness(0, 8, 0, 0);
            discountStack.Children.Add(discountCaption);

            var discountInputs = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(discountInputs, 1);
            // Binds to the inherited BindingContext's IsEnabled, so both discount entries are
            // enabled or disabled together with that one flag.
            discountInputs.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

            var percentLayout = CreateValidatedLayout("DiscountPercent");
            // The percent entry raises PercentChangeCommand on every TextChanged, which means once
            // per keystroke.
            var percentEntry = CreateAmountEntry(
                "PurchaseInvoice.DiscountPercent", "Percent", new Thickness(7, 0, 0, 0), 80d, "PercentChangeCommand", "TextChanged");
            percentLayout.InputView = percentEntry;
            discountInputs.Children.Add(percentLayout);

            var amountLayout = CreateValidatedLayout("DiscountAmount");
            // The discount amount entry raises AmountChangeCommand only on Unfocused, when the
            // user leaves the field, so partial typing does not trigger it.
            var amountEntry = CreateAmountEntry(
                "PurchaseInvoice.DiscountAmount", "Amount", new Thickness(0, 0, -15, 0), 83d, "AmountChangeCommand", "Unfocused");
            amountLayout.InputView = amountEntry;
            discountInputs.Children.Add(amountLayout);

            discountStack.Children.Add(discountInputs);
            totalsStack.Children.Add(discountStack);

            // Tax
            var taxStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(taxStack, 2);
            var taxCaption = CreateCaptionLabel("Tax: ");
            Grid.SetColumn(taxCaption, 0);
            taxStack.Children.Add(taxCaption);
            taxStack.Children.Add(CreateAmountLabel("PurchaseInvoice.TaxAmount"));
            totalsStack.Children.Add(taxStack);

            // This stack has no children. It only takes a slot in the vertical stack between the
            // tax and round-off rows.
            var spacerStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(spacerStack, 3);
            totalsStack.Children.Add(spacerStack);

            // Round off
            var roundOffStack = new StackLayout
            {
                Margin = new Thickness(0, -4, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(roundOffStack, 4);
            var roundOffCaption = CreateCaptionLabel("Round Off: ");
            Grid.SetColumn(roundOffCaption, 0);
            roundOffCaption.Margin = new Thickness(0, 8, 0, 0);
            roundOffStack.Children.Add(roundOffCaption);

            var roundOffInputs = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(roundOffInputs, 1);
            // Uses the same IsEnabled binding as the discount inputs, so round-off editing follows
            // that flag as well.
            roundOffInputs.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

            var roundOffLayout = CreateValidatedLayout("ManualRoundOff");
            var roundOffEntry = CreateAmountEntry(
                "PurchaseInvoice.ManualRoundOff", "Round Off", new Thickness(0, 0, -5, 0), 170d, "RoundOffChangeCommand", "Unfocused");
            // Overrides the Numeric keyboard that CreateAmountEntry sets. Android keeps Numeric,
            // while other platforms get the Default keyboard.
            roundOffEntry.Keyboard = Device.RuntimePlatform == Device.Android ? Keyboard.Numeric : Keyboard.Default;
            // Replaces the black placeholder from CreateAmountEntry with dark gray for this entry
            // only.
            roundOffEntry.PlaceholderColor = Color.DarkGray;
            roundOffLayout.InputView = roundOffEntry;
            roundOffInputs.Children.Add(roundOffLayout);

            roundOffStack.Children.Add(roundOffInputs);
            totalsStack.Children.Add(roundOffStack);

            // Net in the vendor's currency
            var foreignNetStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            // The vendor-currency row shows only while ShowExchangeRate is true.
            foreignNetStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));
            var foreignNetCaption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12d,
                TextColor = Color.Green
            };
            // The caption reads the vendor's currency through SelectedVendor, unlike the net
            // caption below, which reads CurrencyCode directly. For example, a code of "EUR"
            // renders as "Net (EUR):".
            foreignNetCaption.SetBinding(Label.TextProperty, new Binding("SelectedVendor.CurrencyCode", stringFormat: "Net ({0}):"));
            foreignNetStack.Children.Add(foreignNetCaption);
            var foreignNetAmount = CreateAmountLabel("PurchaseInvoice.NetInForgienCurrency");
            // CreateAmountLabel sets column 1, and this call removes that value again for the
            // vendor-currency label.
            foreignNetAmount.ClearValue(Grid.ColumnProperty);
            foreignNetStack.Children.Add(foreignNetAmount);
            totalsStack.Children.Add(foreignNetStack);

            var separatorStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var separator = new BoxView
            {
                HeightRequest = 2d,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 162d,
                Color = Color.DarkGray
            };
            // The separator is hidden along with the vendor-currency row whenever ShowExchangeRate
            // is false, leaving only its empty stack.
            separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));
            separatorStack.Children.Add(separator);
            totalsStack.Children.Add(separatorStack);

            // Net
            var netStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var netCaption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12d,
                TextColor = Color.Green
            };
            Grid.SetColumn(netCaption, 0);
            netCaption.SetBinding(Label.TextProperty, new Binding("CurrencyCode", stringFormat: "Net ({0}):"));
            netStack.Children.Add(netCaption);

            // Net is display-only, yet it sits inside an SfTextInputLayout so a NetAmount
            // validation error can still appear under it.
            var netLayout = CreateValidatedLayout("NetAmount");
            netLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            var netAmount = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12d,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Black
            };
            Grid.SetColumn(netAmount, 1);
            // Net gets no direct Text binding. The value goes through the decimal-format behavior,
            // just like the other read-only amounts.
            netAmount.Behaviors.Add(CreateDecimalFormatBehavior("PurchaseInvoice.NetAmount"));
            netLayout.InputView = netAmount;
            netStack.Children.Add(netLayout);
            totalsStack.Children.Add(netStack);

            var contentGrid = new Grid
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            // A single star row and column make contentGrid hold totalsStack as its only cell.
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            contentGrid.Children.Add(totalsStack);

            var frame = new Frame
            {
                Margin = new Thickness(1),
                Padding = new Thickness(1),
                CornerRadius = 6f,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = contentGrid
            };

            var outerGrid = new Grid
            {
                Margin = new Thickness(0, 8, 0, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            outerGrid.Children.Add(frame);

            // The ViewCell wrapper lets the panel be placed as a cell inside a ListView or
            // TableView.
            return new ViewCell { View = outerGrid };
        }

        /// <summary>
        /// Produces the green 12-point captions shared by the gross, discount, tax and round-off
        /// rows.
        /// </summary>
        private static Label CreateCaptionLabel(string text)
        {
            return new Label
            {
                FontSize = 12d,
                Text = text,
                TextColor = Color.Green
            };
        }

        /// <summary>
        /// Returns a right-aligned amount label preset to grid column 1. The path is handed to the
        /// format behavior rather than bound to the label's Text.
        /// </summary>
        private Label CreateAmountLabel(string path)
        {
            var label = new Label
            {
                FontSize = 12d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black
            };
            Grid.SetColumn(label, 1);
            label.Behaviors.Add(CreateDecimalFormatBehavior(path));
            return label;
        }

        /// <summary>
        /// Each call creates a fresh behavior. Its Text is bound two-way to path through the
        /// DecimalConverter, so the converter must be resolvable when this runs.
        /// </summary>
        private DecimalFormatBehavior CreateDecimalFormatBehavior(string path)
        {
            var behavior = new DecimalFormatBehavior();
            behavior.SetBinding(DecimalFormatBehavior.TextProperty,
                new Binding(path, BindingMode.TwoWay, FindConverter("DecimalConverter")));
            return behavior;
        }

        private SfTextInputLayout CreateValidatedLayout(string propertyName)
        {
            // An indexer path selects one property's errors. For example, "DiscountPercent" gives
            // "PurchaseInvoice.ValidationErrors[DiscountPercent]".
            var errorPath = "PurchaseInvoice.ValidationErrors[" + propertyName + "]";
            var layout = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.White,
                ErrorColor = Color.Red,
                FocusedColor = Color.Red
            };
            // Reads the same error entry through two converters: one supplies the text shown under
            // the field, and the next decides whether the layout is in its error state.
            layout.SetBinding(SfTextInputLayout.ErrorTextProperty,
                new Binding(errorPath, converter: FindConverter("FirstValidationErrorConverter")));
            layout.SetBinding(SfTextInputLayout.HasErrorProperty,
                new Binding(errorPath, converter: FindConverter("ValidPropertyConverter")));
            return layout;
        }

        /// <summary>
        /// Creates a white, right-aligned numeric entry bound two-way through the DecimalConverter.
        /// It then attaches a behavior that invokes the command found at commandPath whenever the
        /// entry raises the event named eventName.
        /// </summary>
        private Entry CreateAmountEntry(string path, string placeholder, Thickness margin, double width, string commandPath, string eventName)
        {
            var entry = new Entry
            {
                Margin = margin,
                BackgroundColor = Color.White,
                FontSize = 12d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Numeric,
                Placeholder = placeholder,
                PlaceholderColor = Color.Black,
                TextColor = Color.Black,
                WidthRequest = width
            };
            entry.SetBinding(Entry.TextProperty,
                new Binding(path, BindingMode.TwoWay, FindConverter("DecimalConverter")));

            var commandBehavior = new EventToCommandBehavior();
            // commandPath resolves against the behavior's binding source, so the command must
            // exist under that name on the view model.
            commandBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            // The event name is a plain string, so it must exactly match an Entry event such as
            // "TextChanged" or "Unfocused".
            commandBehavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
            entry.Behaviors.Add(commandBehavior);
            return entry;
        }

        /// <summary>
        /// Looks in the page's own Resources first, skipping them when they are null, then falls
        /// back to Application.Current.Resources. The fallback indexer throws if the key is absent,
        /// and the cast throws if the resource is not an IValueConverter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var resource))
                return (IValueConverter)resource;
            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
