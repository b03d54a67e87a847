/*
 * Builds the totals panel of the sale order form in code and returns it as a ViewCell. The panel
 * holds read-only gross, tax and net amounts, editable discount percent and amount entries, and an
 * optional net line in the customer's currency. LoadSaleOrderSummaryTemplate looks up three
 * converters once through FindConverter and passes them to small factory methods, which create the
 * labels, entries and input layouts and attach their bindings. Every binding path is relative to
 * the cell's binding context, so that context must expose SaleOrder with its amounts and
 * ValidationErrors, plus the currency, visibility, enabled and command properties used here.
 */
using System.ComponentModel;
using LorroTix.Behaviors;
using LorroTix.Controls;
using LorroTix.ViewModels;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class SaleOrderFormView : ContentPage
    {
        /// <summary>
        /// Light grey behind the whole summary panel; it is applied to the root grid.
        /// </summary>
        private static readonly Color SummaryBackgroundColor = Color.FromHex("#F0F0F0");
        /// <summary>
        /// Focus color shared by both discount input layouts.
        /// </summary>
        private static readonly Color DiscountFocusedColor = Color.FromHex("#0450C2");

        // Builds the order summary cell: gross, discount, tax and net amounts.
        private ViewCell LoadSaleOrderSummaryTemplate()
        {
            // The converters are resolved once here and shared by every row. Any converter that is
            // not found comes back null, and the bindings that use it then pass values through
            // unconverted.
            var decimalConverter = FindConverter("DecimalConverter");
            var firstErrorConverter = FindConverter("FirstValidationErrorConverter");
            var validPropertyConverter = FindConverter("ValidPropertyConverter");

            // Gross
            var grossLabel = new Label { FontSize = 12, Text = "Gross: ", TextColor = Color.Green };
            Grid.SetColumn(grossLabel, 0);
            // Gross is display-only: a label whose only binding is the attached behavior's Text,
            // tied to SaleOrder.GrossAmount.
            var grossValue = CreateAmountLabel("SaleOrder.GrossAmount", decimalConverter);
            Grid.SetColumn(grossValue, 1);
            var grossRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { grossLabel, grossValue }
            };
            Grid.SetRow(grossRow, 0);

            // Discount
            var discountLabel = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                FontSize = 12,
                Text = "Discount: ",
                TextColor = Color.Green
            };
            Grid.SetColumn(discountLabel, 0);

            // The percent entry raises PercentChangeCommand on every TextChanged. The amount entry
            // below raises AmountChangeCommand only on Unfocused, so the percent command fires
            // keystroke by keystroke and the amount command fires once, when the user leaves the
            // field.
            var percentEntry = CreateDiscountEntry("Percent", Color.DarkGray, "SaleOrder.DiscountPercent", 80,
                "PercentChangeCommand", "TextChanged", decimalConverter);
            // Wrapping the entry in an input layout lets errors stored under
            // ValidationErrors[DiscountPercent] show with it.
            var percentInput = CreateDiscountInput("DiscountPercent", percentEntry, firstErrorConverter, validPropertyConverter);

            var percentSign = new Label
            {
                Margin = new Thickness(0, 28, 0, 0),
                Padding = new Thickness(6, 0, 6, 0),
                BackgroundColor = Color.LightGray,
                FontSize = 18,
                Text = "%",
                TextColor = Color.Black
            };
            Grid.SetColumn(percentSign, 0);

            var amountEntry = CreateDiscountEntry("Amount", Color.Black, "SaleOrder.DiscountAmount", 83,
                "AmountChangeCommand", "Unfocused", decimalConverter);
            // This is set after creation because CreateDiscountEntry applies no margin. The
            // negative right margin of 3 lets the entry reach 3 units past its slot.
            amountEntry.Margin = new Thickness(0, 0, -3, 0);
            var amountInput = CreateDiscountInput("DiscountAmount", amountEntry, firstErrorConverter, validPropertyConverter);

            // The percent input, the % sign and the amount input sit side by side in one
            // horizontal row, next to the Discount label.
            var discountInputs = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { percentInput, percentSign, amountInput }
            };
            Grid.SetColumn(discountInputs, 1);

            var discountRow = new StackLayout
            {
                Margin = new Thickness(0, -7, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children = { discountLabel, discountInputs }
            };
            Grid.SetRow(discountRow, 1);

            // Tax
            var taxLabel = new Label { FontSize = 12, Text = "Tax: ", TextColor = Color.Green };
            Grid.SetColumn(taxLabel, 0);
            var taxValue = CreateAmountLabel("SaleOrder.TaxAmount", decimalConverter);
            Grid.SetColumn(taxValue, 1);
            var taxRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { taxLabel, taxValue }
            };
            Grid.SetRow(taxRow, 2);

            // Holds no children; it only adds an empty row to the vertical summary between the tax
            // row and the net lines.
            var spacerRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(spacerRow, 3);

            // Net in the customer's currency
            var foreignNetLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Green
            };
            // Formats the customer's currency code into the caption; for example, a code of EUR
            // gives "Net (EUR):".
            foreignNetLabel.SetBinding(Label.TextProperty, new Binding("SelectedCustomer.CurrencyCode", stringFormat: "Net ({0}):"));
            var foreignNetValue = CreateAmountLabel("SaleOrder.NetInForgienCurrency", decimalConverter);
            var foreignNetRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { foreignNetLabel, foreignNetValue }
            };
            // This row and the underline below share the ShowExchangeRate binding, so they show
            // and hide together. When the value is false, the panel ends with the main net row
            // only.
            foreignNetRow.SetBinding(IsVisibleProperty, new Binding("ShowExchangeRate"));

            var underline = new BoxView
            {
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 162,
                Color = Color.DarkGray
            };
            underline.SetBinding(IsVisibleProperty, new Binding("ShowExchangeRate"));
            var underlineRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { underline }
            };

            // Net
            var netLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                TextColor = Color.Green
            };
            Grid.SetColumn(netLabel, 0);
            // Unlike the foreign line, this caption reads CurrencyCode directly from the binding
            // context, not from SelectedCustomer.
            netLabel.SetBinding(Label.TextProperty, new Binding("CurrencyCode", stringFormat: "Net ({0}):"));

            var netValue = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Black
            };
            Grid.SetColumn(netValue, 1);
            // The value label has no Text binding of its own; only the attached behavior's Text is
            // bound, two-way, to SaleOrder.NetAmount.
            netValue.Behaviors.Add(CreateDecimalFormat("SaleOrder.NetAmount", decimalConverter));

            // Net is not editable, yet it is placed in an input layout like the discount entries.
            // This lets errors stored under ValidationErrors[NetAmount] get the same red error
            // text and error state.
            var netInput = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.White,
                ErrorColor = Color.Red,
                FocusedColor = Color.Red,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Both bindings read the same ValidationErrors entry: firstErrorConverter supplies
            // ErrorText and validPropertyConverter supplies HasError.
            netInput.SetBinding(SfTextInputLayout.ErrorTextProperty,
                new Binding("SaleOrder.ValidationErrors[NetAmount]", converter: firstErrorConverter));
            netInput.SetBinding(SfTextInputLayout.HasErrorProperty,
                new Binding("SaleOrder.ValidationErrors[NetAmount]", converter: validPropertyConverter));
            netInput.InputView = netValue;

            var netRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { netLabel, netInput }
            };

            // The rows stack top to bottom in this order; the foreign net row and the underline
            // row take no space while hidden.
            var summary = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { grossRow, discountRow, taxRow, spacerRow, foreignNetRow, underlineRow, netRow }
            };

            // A single star row and column hold the summary. The EndAndExpand options place the
            // panel at the right and bottom of the space it is given.
            var contentGrid = new Grid
            {
                Padding = 5,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                Children = { summary }
            };

            var frame = new Frame
            {
                Margin = 1,
                Padding = 1,
                CornerRadius = 2,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = contentGrid
            };

            // The top margin of 13 leaves space above the framed panel inside the cell.
            var rootGrid = new Grid
            {
                Margin = new Thickness(0, 13, 0, 0),
                BackgroundColor = SummaryBackgroundColor,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Children = { frame }
            };

            return new ViewCell { View = rootGrid };
        }

        /// <summary>
        /// Page resources take priority over application resources when both define the key. A key
        /// found in neither, or one holding something that is not an IValueConverter, yields null.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }

        /// <summary>
        /// Shared by the gross, tax and foreign net values; the text is end-aligned so the amounts
        /// line up on the right.
        /// </summary>
        private static Label CreateAmountLabel(string valuePath, IValueConverter decimalConverter)
        {
            var label = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black
            };
            label.Behaviors.Add(CreateDecimalFormat(valuePath, decimalConverter));
            return label;
        }

        /// <summary>
        /// The binding is two-way with the decimal converter, so the behavior's Text both receives
        /// the converted amount and can push a value back to valuePath.
        /// </summary>
        private static DecimalFormatBehavior CreateDecimalFormat(string valuePath, IValueConverter decimalConverter)
        {
            var behavior = new DecimalFormatBehavior();
            behavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding(valuePath, BindingMode.TwoWay, decimalConverter));
            return behavior;
        }

        /// <summary>
        /// The numeric keyboard and end alignment make the entry match the read-only amount labels.
        /// Width only sets the requested size, and FillAndExpand lets the entry grow beyond it.
        /// </summary>
        private static Entry CreateDiscountEntry(string placeholder, Color placeholderColor, string valuePath, double width,
            string commandPath, string eventName, IValueConverter decimalConverter)
        {
            var entry = new Entry
            {
                BackgroundColor = Color.White,
                FontSize = 12,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Numeric,
                Placeholder = placeholder,
                PlaceholderColor = placeholderColor,
                TextColor = Color.Black,
                WidthRequest = width
            };
            // Enablement follows a single IsEnabled property on the binding context, so both
            // discount fields are enabled and disabled together.
            entry.SetBinding(IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
            // Typed text goes back through the decimal converter into valuePath (for example,
            // SaleOrder.DiscountPercent), and converted model values come back as text.
            entry.SetBinding(Entry.TextProperty, new Binding(valuePath, BindingMode.TwoWay, decimalConverter));

            // The command is resolved from commandPath on the binding context, and eventName picks
            // which entry event triggers it.
            var changeBehavior = new EventToCommandBehavior();
            changeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            changeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
            entry.Behaviors.Add(changeBehavior);

            return entry;
        }

        private static SfTextInputLayout CreateDiscountInput(string errorKey, Entry entry,
            IValueConverter firstErrorConverter, IValueConverter validPropertyConverter)
        {
            // For errorKey DiscountAmount this yields SaleOrder.ValidationErrors[DiscountAmount],
            // an indexer path into the order's error collection.
            var errorPath = "SaleOrder.ValidationErrors[" + errorKey + "]";
            // ContainerType None and no reserved assistive-label space keep the input compact
            // inside the discount row.
            var inputLayout = new SfTextInputLayout
            {
                Margin = new Thickness(0),
                ContainerBackgroundColor = Color.White,
                ContainerType = ContainerType.None,
                ErrorColor = Color.Red,
                FocusedColor = DiscountFocusedColor,
                OutlineCornerRadius = 4,
                ReserveSpaceForAssistiveLabels = false
            };
            inputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding(errorPath, converter: firstErrorConverter));
            inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding(errorPath, converter: validPropertyConverter));
            // The entry becomes the layout's input view; the caller adds the layout, not the
            // entry, to the row.
            inputLayout.InputView = entry;
            return inputLayout;
        }
    }
}
