using LorroTix.Services;
using LorroTix.Behaviors;
using LorroTix.Controls;
using LorroTix.Models;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using LorroTix.Views.MasterDetail.CustomerViews;
using Syncfusion.Data;
using Syncfusion.DataSource.Extensions;
using Syncfusion.XForms.TextInputLayout;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleQuotationFormView : ContentPage
    {
        public SaleQuotationFormView()
        {
            InitializeComponent();
            // The page binds to the view model held on ConstantsRef instead of creating its own,
            // so every instance of this page shares that object's state.
            BindingContext = ConstantsRef.ActiveCorpChangedVM.ReceivedPageVM;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-read on every appearance because the binding context is set once in the
            // constructor. The "as" cast leaves viewModel null if that context is not a
            // SaleQuotationFormViewModel.
            viewModel = BindingContext as SaleQuotationFormViewModel;

            // The create-sales-order button is shown only when the security check grants edit
            // rights on sales orders. The check is repeated on each appearance.
            btnCreateSalesOrder.IsVisible = SecurityView("sales-order", "edit");
        }

        // Totals cell: gross, discount, tax and net amounts of the quotation.
        private ViewCell CreateTotalsCell()
        {
            // One converter instance is shared by every amount binding in this cell.
            var decimalConverter = FindResource<IValueConverter>("DecimalConverter");

            // Gross
            var grossLabel = new Label { FontSize = 12, Text = "Gross: ", TextColor = Color.Green };
            Grid.SetColumn(grossLabel, 0);
            var grossAmountLabel = CreateAmountLabel("SaleQuotation.GrossAmount", decimalConverter);
            Grid.SetColumn(grossAmountLabel, 1);
            var grossRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { grossLabel, grossAmountLabel } };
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

            var percentEntry = new Entry
            {
                BackgroundColor = Color.White,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Numeric,
                Placeholder = "Percent",
                PlaceholderColor = Color.Black,
                TextColor = Color.Black,
                WidthRequest = 80
            };
            // The path is relative to the page's binding context, so the discount percent is
            // enabled or disabled by the view model's IsEnabled flag, not by the quotation's.
            percentEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
            percentEntry.SetBinding(Entry.TextProperty, new Binding("SaleQuotation.DiscountPercent", BindingMode.TwoWay, decimalConverter));
            // The percent command runs on every TextChanged, including when the view model writes
            // DiscountPercent back through the two-way binding. Each recalculation that updates
            // the percent therefore triggers this command again.
            percentEntry.Behaviors.Add(CreateCommandBehavior("PercentChangeCommand", "TextChanged"));

            var percentLayout = new SfTextInputLayout
            {
                Margin = new Thickness(0),
                ContainerBackgroundColor = Color.White,
                ContainerType = ContainerType.None,
                ErrorColor = Color.Red,
                FocusedColor = Color.FromRgb(4, 80, 194),
                OutlineCornerRadius = 4,
                ReserveSpaceForAssistiveLabels = false,
                InputView = percentEntry
            };
            BindValidation(percentLayout, "DiscountPercent");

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

            var amountEntry = new Entry
            {
                Margin = new Thickness(0, 0, -3, 0),
                BackgroundColor = Color.White,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Numeric,
                Placeholder = "Amount",
                PlaceholderColor = Color.Black,
                TextColor = Color.Black,
                WidthRequest = 83
            };
            amountEntry.SetBinding(Entry.TextProperty, new Binding("SaleQuotation.DiscountAmount", BindingMode.TwoWay, decimalConverter));
            // The amount command fires only when the field loses focus, not on every keystroke. A
            // recalculation that writes DiscountAmount through the two-way binding changes the
            // text without an Unfocused event, so it does not re-run AmountChangeCommand.
            amountEntry.Behaviors.Add(CreateCommandBehavior("AmountChangeCommand", "Unfocused"));

            var amountLayout = new SfTextInputLayout
            {
                Margin = new Thickness(0),
                ContainerBackgroundColor = Color.White,
                ContainerType = ContainerType.None,
                ErrorColor = Color.Red,
                FocusedColor = Color.Red,
                OutlineCornerRadius = 4,
                ReserveSpaceForAssistiveLabels = false,
                InputView = amountEntry
            };
            BindValidation(amountLayout, "DiscountAmount");

            var discountInputs = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { percentLayout, percentSign, amountLayout }
            };
            Grid.SetColumn(discountInputs, 1);

            // The negative top margin pulls the discount row up to offset the height taken by the
            // input layouts around the entries.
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
            var taxAmountLabel = CreateAmountLabel("SaleQuotation.TaxAmount", decimalConverter);
            Grid.SetColumn(taxAmountLabel, 1);
            var taxRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { taxLabel, taxAmountLabel } };
            Grid.SetRow(taxRow, 2);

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
            // The currency code comes from the selected customer, while the main net label below
            // uses the view model's own CurrencyCode.
            foreignNetLabel.SetBinding(Label.TextProperty, new Binding("SelectedCustomer.CurrencyCode", stringFormat: "Net ({0}):"));
            // The path must match the model property's spelling exactly. A mismatch fails silently
            // and leaves the label blank.
            var foreignNetAmountLabel = CreateAmountLabel("SaleQuotation.NetInForgienCurrency", decimalConverter);
            var foreignNetRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { foreignNetLabel, foreignNetAmountLabel }
            };
            // The foreign-currency row and the separator below share the ShowExchangeRate binding,
            // so they always appear and disappear together.
            foreignNetRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));

            var separator = new BoxView
            {
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 162,
                Color = Color.DarkGray
            };
            separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));
            var separatorRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { separator }
            };

            // Net
            var netLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                TextColor = Color.Green
            };
            Grid.SetColumn(netLabel, 0);
            netLabel.SetBinding(Label.TextProperty, new Binding("CurrencyCode", stringFormat: "Net ({0}):"));

            var netAmountLabel = CreateAmountLabel("SaleQuotation.NetAmount", decimalConverter);
            netAmountLabel.FontAttributes = FontAttributes.Bold;
            Grid.SetColumn(netAmountLabel, 1);

            // The net amount label is wrapped in an input layout only so that validation errors
            // for NetAmount can be shown under it.
            var netLayout = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.White,
                ErrorColor = Color.Red,
                FocusedColor = Color.Red,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputView = netAmountLabel
            };
            BindValidation(netLayout, "NetAmount");

            var netRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { netLabel, netLayout }
            };

            var rows = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { grossRow, discountRow, taxRow, spacerRow, foreignNetRow, separatorRow, netRow }
            };

            var innerGrid = new Grid
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            innerGrid.Children.Add(rows);

            var frame = new Frame
            {
                Margin = new Thickness(1),
                Padding = new Thickness(1),
                CornerRadius = 2,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = innerGrid
            };

            var outerGrid = new Grid
            {
                Margin = new Thickness(0, 13, 0, 0),
                BackgroundColor = Color.FromRgb(240, 240, 240),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            outerGrid.Children.Add(frame);

            // The totals block is returned as a ViewCell so it can sit inside a table or list like
            // the form's other cells.
            return new ViewCell { View = outerGrid };
        }

        private Label CreateAmountLabel(string path, IValueConverter converter)
        {
            var label = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black
            };
            var format = new DecimalFormatBehavior();
            // The label's text is set through the behavior, which applies the decimal formatting,
            // rather than through Label.TextProperty directly.
            format.SetBinding(DecimalFormatBehavior.TextProperty, new Binding(path, BindingMode.TwoWay, converter));
            label.Behaviors.Add(format);
            return label;
        }

        private EventToCommandBehavior CreateCommandBehavior(string commandPath, string eventName)
        {
            var behavior = new EventToCommandBehavior();
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
            return behavior;
        }

        private void BindValidation(SfTextInputLayout layout, string propertyName)
        {
            // The key is the property name, unquoted, as the binding indexer syntax expects. It
            // must match the key the model uses in ValidationErrors, so "DiscountPercent" and
            // "DiscountAmount" must stay in step with the model's property names.
            string path = "SaleQuotation.ValidationErrors[" + propertyName + "]";
            layout.SetBinding(SfTextInputLayout.ErrorTextProperty,
                new Binding(path, converter: FindResource<IValueConverter>("FirstValidationErrorConverter")));
            // Both bindings read the same error entry. One converter picks the first message to
            // display, and the other turns the entry into the error flag, so the message and the
            // red state stay in step.
            layout.SetBinding(SfTextInputLayout.HasErrorProperty,
                new Binding(path, converter: FindResource<IValueConverter>("ValidPropertyConverter")));
        }

        private T FindResource<T>(string key)
        {
            // Page-level resources win over application resources with the same key. A key missing
            // from both makes the application lookup throw, and a value of the wrong type makes
            // the cast throw.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
