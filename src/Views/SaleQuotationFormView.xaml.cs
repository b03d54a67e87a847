/*
 * Builds the sale quotation form page in code and binds it by property name to the page's binding
 * context, where the quotation sits under SaleQuotation and its field errors under
 * SaleQuotation.ValidationErrors. The constructor fills the toolbar differently per platform.
 * CreateListHeader and CreateTotalsCell assemble the header fields and the totals block from small
 * shared helpers. These helpers tie control events to commands, route one validation entry into
 * both an error text and an error flag, and resolve styles and converters page-first, then
 * app-wide. attachmentListView is set only as a side effect of CreateListHeader, so it holds null
 * until that method has run.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LorroTix.Controls;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleQuotationFormView : ContentPage
	{
		private SaleQuotationFormView SaleQuotationForm;
		private SfListView listView;
		private DataTemplate RightSwipeTemplate;
		private SfPopupLayout Confirmation;

       
        /// <summary>
        /// Always yields null, so every toolbar binding below that uses it as Source gets a null
        /// Source; a Xamarin.Forms binding with no Source resolves its Path against the item's
        /// BindingContext instead.
        /// </summary>
        public object NameEntry
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Runs InitializeComponent first so the XAML part of the page exists, then adds toolbar
        /// items whose commands, parameters and visibility all come from bindings rather than
        /// handlers in this class.
        /// </summary>
        public SaleQuotationFormView ()
		{
			InitializeComponent ();

            // All seventeen menu items and the action sheet button are created on every platform,
            // but each is added to ToolbarItems only inside its platform's case below.
            var actionSheetButton = new BindableToolbarItem();

            var saveAndClose = new BindableToolbarItem();
            var saveAndNew = new BindableToolbarItem();
            var saveAndContinue = new BindableToolbarItem();
            var saveAndApprove = new BindableToolbarItem();

            var markAsPending = new BindableToolbarItem();
            var markAsApproved = new BindableToolbarItem();

            var revise = new BindableToolbarItem();
            var openRevise = new BindableToolbarItem();

            var markAsAccepted = new BindableToolbarItem();
            var markAsDeclined = new BindableToolbarItem();
            var markAsVoid = new BindableToolbarItem();

            var createSaleInvoice = new BindableToolbarItem();
            var createSaleOrder = new BindableToolbarItem();
            var createSaleDelivery = new BindableToolbarItem();

            var copySaleQuotation = new BindableToolbarItem();
            var pdf = new BindableToolbarItem();
            var send = new BindableToolbarItem();

            // iOS gets a single primary icon that opens an action sheet. Android gets seventeen
            // secondary (overflow) items. Any other platform gets no toolbar items at all.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:

                    // The whole set of quotation actions is reached through the one command at
                    // DisplayActionSheetCommand, so the iOS choices live wherever that command
                    // builds its sheet, not here.
                    actionSheetButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "DisplayActionSheetCommand" });
                    actionSheetButton.IsVisible = true;
                    actionSheetButton.IconImageSource = "toolbar.png";
                    actionSheetButton.Order = ToolbarItemOrder.Primary;
                    this.ToolbarItems.Add(actionSheetButton);

                    break;
                // Each Android item repeats the same four steps: command binding, optional
                // parameter, visibility binding, then Order and Text before adding. Visibility
                // flags are read by name, so renaming one on the context silently leaves its items
                // at the default visibility.
                case Device.Android:

                    // Four save variants and Revise all bind the same SaveCommand and differ only
                    // in the constant string passed as CommandParameter, so the command must
                    // branch on that string.
                    saveAndClose.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    // A binding with a Source and no Path yields the Source itself, so the
                    // parameter is the literal string "SaveAndClose". Changing this text changes
                    // which branch SaveCommand takes.
                    saveAndClose.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndClose" });
                    // All four save items share ShowSaveButton, so they appear and disappear
                    // together.
                    saveAndClose.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    saveAndClose.Order = ToolbarItemOrder.Secondary;
                    saveAndClose.Text = "Save And Close";
                    this.ToolbarItems.Add(saveAndClose);

                    saveAndNew.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    saveAndNew.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndNew" });
                    saveAndNew.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    saveAndNew.Order = ToolbarItemOrder.Secondary;
                    saveAndNew.Text = "Save And New";
                    this.ToolbarItems.Add(saveAndNew);

                    saveAndContinue.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    saveAndContinue.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndContinue" });
                    saveAndContinue.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    saveAndContinue.Order = ToolbarItemOrder.Secondary;
                    saveAndContinue.Text = "Save And Continue Edit";
                    this.ToolbarItems.Add(saveAndContinue);

                    saveAndApprove.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    saveAndApprove.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndApprove" });
                    saveAndApprove.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    saveAndApprove.Order = ToolbarItemOrder.Secondary;
                    saveAndApprove.Text = "Save And Approve";
                    this.ToolbarItems.Add(saveAndApprove);

                    // Pending and Approve are gated by different flags, ShowPendingOptionButton
                    // and ShowOptionButton, so either can show without the other.
                    markAsPending.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsPendingCommand" });
                    markAsPending.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowPendingOptionButton" });
                    markAsPending.Order = ToolbarItemOrder.Secondary;
                    markAsPending.Text = "Pending";
                    this.ToolbarItems.Add(markAsPending);

                    markAsApproved.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsApprovedCommand" });
                    markAsApproved.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowOptionButton" });
                    markAsApproved.Order = ToolbarItemOrder.Secondary;
                    markAsApproved.Text = "Approve";
                    this.ToolbarItems.Add(markAsApproved);

                    // Revise and Open Revise carry the same "Revise" text but different commands
                    // and visibility flags. Only ShowReviseButton versus ShowOpenReviseButton
                    // decides which of the two the user sees.
                    revise.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    revise.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "Revise" });
                    revise.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowReviseButton" });
                    revise.Order = ToolbarItemOrder.Secondary;
                    revise.Text = "Revise";
                    this.ToolbarItems.Add(revise);

                    openRevise.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "OpenReviseCommand" });
                    openRevise.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowOpenReviseButton" });
                    openRevise.Order = ToolbarItemOrder.Secondary;
                    openRevise.Text = "Revise";
                    this.ToolbarItems.Add(openRevise);

                    markAsAccepted.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsAcceptedCommand" });
                    markAsAccepted.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowAcceptedButton" });
                    markAsAccepted.Order = ToolbarItemOrder.Secondary;
                    markAsAccepted.Text = "Accepted";
                    this.ToolbarItems.Add(markAsAccepted);

                    markAsDeclined.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsDeclinedCommand" });
                    markAsDeclined.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowDeclinedButton" });
                    markAsDeclined.Order = ToolbarItemOrder.Secondary;
                    markAsDeclined.Text = "Declined";
                    this.ToolbarItems.Add(markAsDeclined);

                    // Void shares ShowAcceptedButton with Accepted and Declined: an approved or
                    // sent quotation not yet answered can be voided.
                    markAsVoid.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsVoidCommand" });
                    markAsVoid.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowAcceptedButton" });
                    markAsVoid.Order = ToolbarItemOrder.Secondary;
                    markAsVoid.Text = "Void";
                    this.ToolbarItems.Add(markAsVoid);

                    // The three create actions each have their own visibility flag, so invoice,
                    // order and delivery can be offered independently.
                    createSaleInvoice.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CreateSaleInvoiceCommand" });
                    createSaleInvoice.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCreateInvoiceButton" });
                    createSaleInvoice.Order = ToolbarItemOrder.Secondary;
                    createSaleInvoice.Text = "Create Invoice";
                    this.ToolbarItems.Add(createSaleInvoice);

                    createSaleOrder.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CreateSaleOrderCommand" });
                    createSaleOrder.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCreateOrderButton" });
                    createSaleOrder.Order = ToolbarItemOrder.Secondary;
                    createSaleOrder.Text = "Create Order";
                    this.ToolbarItems.Add(createSaleOrder);

                    createSaleDelivery.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CreateSaleDeliveryCommand" });
                    createSaleDelivery.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCreateDeliveryButton" });
                    createSaleDelivery.Order = ToolbarItemOrder.Secondary;
                    createSaleDelivery.Text = "Create Delivery";
                    this.ToolbarItems.Add(createSaleDelivery);

                    // Copy, Download PDF and Send share ShowCopyPrintButton and always toggle
                    // together.
                    copySaleQuotation.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CopySaleQuotationCommand" });
                    copySaleQuotation.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    copySaleQuotation.Order = ToolbarItemOrder.Secondary;
                    copySaleQuotation.Text = "Copy";
                    this.ToolbarItems.Add(copySaleQuotation);

                    pdf.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "PDFCommand" });
                    pdf.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    pdf.Order = ToolbarItemOrder.Secondary;
                    pdf.Text = "Download PDF";
                    this.ToolbarItems.Add(pdf);

                    send.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SendCommand" });
                    send.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    send.Order = ToolbarItemOrder.Secondary;
                    send.Text = "Send";
                    this.ToolbarItems.Add(send);

                    break;
                default:
                    break;
            }
        }

        // The quotation's own fields above its lines: customer, series and number, dates,
        // reference, master group, currency and exchange rate, terms and the button that adds a
        // line.
        private View CreateListHeader()
        {
            // Wraps an input control in a styled SfTextInputLayout. Passing null for errorKey
            // skips the red error colour and the validation bindings, so such fields never show an
            // error state.
            SfTextInputLayout Input(string hint, View inputView, string errorKey)
            {
                var input = new SfTextInputLayout { Hint = hint, Style = FindResource<Style>("sftextInputLayoutStyle"), InputView = inputView };
                // Every wrapped field follows the context's IsEnabled, which is how the header
                // becomes read-only as a whole.
                input.SetBinding(IsEnabledProperty, new Binding("IsEnabled"));
                if (errorKey != null)
                {
                    input.ErrorColor = Color.Red;
                    BindValidation(input, errorKey);
                }
                return input;
            }

            // The customer picker is not wrapped by Input, so its validation is shown by the
            // separate customerError label instead of a layout error state.
            var customer = new SfAutoComplete { DisplayMemberPath = "Name", DropDownItemHeight = 40, MaximumDropDownHeight = 150, Watermark = "Customer", Style = FindResource<Style>("SfAutoCompleteStyle") };
            customer.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("CustomerList"));
            // TwoWay lets a pick in the dropdown write SelectedCustomer back to the context. The
            // same property also feeds the foreign-currency net caption in the totals cell.
            customer.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedCustomer", BindingMode.TwoWay));
            customer.SetBinding(IsEnabledProperty, new Binding("IsCustomerEnabled"));
            // Two commands react to the same control: CustomerChangeCommand on SelectionChanged
            // and CustomerValueCommand on ValueChanged, which also fires as text is typed.
            customer.Behaviors.Add(CreateCommandBehavior("CustomerChangeCommand", "SelectionChanged"));
            customer.Behaviors.Add(CreateCommandBehavior("CustomerValueCommand", "ValueChanged"));
            var customerError = new Label { FontSize = 12, TextColor = Color.Red, Style = FindResource<Style>("AutoCompleteValidationStyle") };
            // Text and visibility both read the CustomerId entry of the validation dictionary. One
            // converter picks the first message and the other turns the entry into a visibility
            // flag, mirroring what BindValidation does for layouts.
            customerError.SetBinding(Label.TextProperty, new Binding("SaleQuotation.ValidationErrors[CustomerId]", converter: FindResource<IValueConverter>("FirstValidationErrorConverter")));
            customerError.SetBinding(IsVisibleProperty, new Binding("SaleQuotation.ValidationErrors[CustomerId]", converter: FindResource<IValueConverter>("ValidPropertyConverter")));

            var series = new SfComboBox { Style = FindResource<Style>("SfComboBoxStyle") };
            series.SetBinding(SfComboBox.DataSourceProperty, new Binding("SeriesList"));
            series.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedSeries", BindingMode.TwoWay));
            // Text is bound one-way from SaleQuotation.Series alongside the TwoWay SelectedSeries,
            // so the box can show a series value even when no list item is selected.
            series.SetBinding(SfComboBox.TextProperty, new Binding("SaleQuotation.Series"));
            series.Behaviors.Add(CreateCommandBehavior("SeriesChangeCommand", "SelectionChanged"));
            var number = new Entry { Style = FindResource<Style>("EntryStyle") };
            number.SetBinding(Entry.TextProperty, new Binding("SaleQuotation.Number", BindingMode.TwoWay));
            var seriesAndNumber = new Grid { RowSpacing = 0 };
            // Star widths 35 and 65 split the row in proportion. On a 300-wide row, series gets
            // 105 and number gets 195.
            seriesAndNumber.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
            seriesAndNumber.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });
            seriesAndNumber.Children.Add(Input("Series", series, null), 0, 0);
            // Only the number half has a validation key ("Number"), so an error highlights the
            // number field, never the series.
            seriesAndNumber.Children.Add(Input("Auto Generated Number", number, "Number"), 1, 0);

            var date = new DatePicker { FontSize = 12, TextColor = Color.Black, Style = FindResource<Style>("NullableDatePicker") };
            // Both dates pass through the converter found under UtcToLocalDateTimeConverter in
            // both directions, since the binding is TwoWay.
            date.SetBinding(DatePicker.DateProperty, new Binding("SaleQuotation.Date", BindingMode.TwoWay, FindResource<IValueConverter>("UtcToLocalDateTimeConverter")));
            var expiryDate = new DatePicker { FontSize = 12, TextColor = Color.Black, Style = FindResource<Style>("NullableDatePicker") };
            expiryDate.SetBinding(DatePicker.DateProperty, new Binding("SaleQuotation.ExpiryDate", BindingMode.TwoWay, FindResource<IValueConverter>("UtcToLocalDateTimeConverter")));
            var reference = new Entry { Style = FindResource<Style>("EntryStyle") };
            reference.SetBinding(Entry.TextProperty, new Binding("SaleQuotation.Reference", BindingMode.TwoWay));

            var masterGroup = new SfComboBox { DisplayMemberPath = "Name", Style = FindResource<Style>("SfComboBoxStyle") };
            masterGroup.SetBinding(SfComboBox.DataSourceProperty, new Binding("MasterGroupsList"));
            masterGroup.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedMasterGroup", BindingMode.TwoWay));
            masterGroup.Behaviors.Add(CreateCommandBehavior("MasterGroupChangeCommand", "SelectionChanged"));
            // The hint is null here and bound right after to MasterGroupCaption, so the caption
            // text comes from the context. The whole field hides when MasterGroupEnable is false.
            var masterGroupInput = Input(null, masterGroup, null);
            masterGroupInput.SetBinding(SfTextInputLayout.HintProperty, new Binding("MasterGroupCaption"));
            masterGroupInput.SetBinding(IsVisibleProperty, new Binding("MasterGroupEnable"));
            var masterGroupError = new Label { FontSize = 12, TextColor = Color.Red };
            // Master group errors come from MasterGroupValidateLabel and MasterGroupValidateToggle
            // on the context, not from the ValidationErrors dictionary used elsewhere.
            masterGroupError.SetBinding(Label.TextProperty, new Binding("MasterGroupValidateLabel"));
            masterGroupError.SetBinding(IsVisibleProperty, new Binding("MasterGroupValidateToggle"));

            var currency = new SfComboBox { DisplayMemberPath = "Name", Style = FindResource<Style>("SfComboBoxStyle") };
            currency.SetBinding(SfComboBox.DataSourceProperty, new Binding("CurrencyList"));
            currency.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedCurrency", BindingMode.TwoWay));
            // Built directly, not through Input, with IsEnabled fixed to false. The currency is
            // shown but never editable here, and only when MultiCurrencyEnable is true.
            var currencyInput = new SfTextInputLayout { Hint = "Currency", IsEnabled = false, Style = FindResource<Style>("sftextInputLayoutStyle"), InputView = currency };
            currencyInput.SetBinding(IsVisibleProperty, new Binding("MultiCurrencyEnable"));

            // MaxLength 9 caps the typed text, separators included. A numeric keyboard does not
            // stop pasted non-digits, so the decimal converter sees whatever text arrives.
            var exchangeRate = new Entry { Keyboard = Keyboard.Numeric, MaxLength = 9, Style = FindResource<Style>("EntryStyle") };
            exchangeRate.SetBinding(Entry.TextProperty, new Binding("SaleQuotation.ExchangeRate", BindingMode.TwoWay, FindResource<IValueConverter>("DecimalConverter")));
            // The rate command fires on Unfocused, once the user leaves the field, rather than on
            // every keystroke.
            exchangeRate.Behaviors.Add(CreateCommandBehavior("ExchangeRateChangeCommand", "Unfocused"));
            var exchangeRateInput = Input("Exchange Rate", exchangeRate, "ExchangeRate");
            exchangeRateInput.HorizontalOptions = LayoutOptions.FillAndExpand;
            var exchangeRateMessage = new Label { Margin = new Thickness(5, 20, 5, 5), TextColor = Color.FromHex("#5DE191"), Style = FindResource<Style>("HeadingLableFont") };
            exchangeRateMessage.SetBinding(Label.TextProperty, new Binding("SaleQuotation.ExchangeRateMessage"));
            var exchangeRateRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { exchangeRateInput, exchangeRateMessage } };
            // The rate field and its message hide together under ShowExchangeRate, the same flag
            // that shows the foreign-currency net in the totals cell.
            exchangeRateRow.SetBinding(IsVisibleProperty, new Binding("ShowExchangeRate"));

            var terms = new Editor { Style = FindResource<Style>("Editor") };
            terms.SetBinding(Editor.TextProperty, new Binding("SaleQuotation.Terms", BindingMode.TwoWay));

            // Besides returning the attachments view, this call stores its list into
            // attachmentListView through the out argument.
            var attachments = AttachmentSection.Create("SaleQuotation.Attachments", CreateAttachmentItemTemplate(), out attachmentListView);

            var addDetail = new SfButton { Text = "Add Product Detail", Style = FindResource<Style>("SfDetailButton") };
            addDetail.SetBinding(SfButton.CommandProperty, new Binding("SaleQuotationDetailCommand"));
            addDetail.SetBinding(SfButton.BorderColorProperty, new Binding("SaleQuotationDetailButtonBorderColor"));
            addDetail.SetBinding(IsEnabledProperty, new Binding("IsEnabled"));
            // Both IsEnabled and IsVisible follow IsEnabled, so on a read-only quotation the add
            // button is hidden rather than greyed out.
            addDetail.SetBinding(IsVisibleProperty, new Binding("IsEnabled"));

            // Child order is the on-screen order from top to bottom. Customer error sits directly
            // under the picker, and the add-line button comes last, after attachments.
            return new StackLayout
            {
                BackgroundColor = Color.White,
                Children =
                {
                    customer, customerError, seriesAndNumber,
                    Input("Date", date, null), Input("Expiry Date", expiryDate, null), Input("Reference", reference, null),
                    masterGroupInput, masterGroupError, currencyInput, exchangeRateRow,
                    Input("Terms", terms, "Terms"), attachments, addDetail
                }
            };
        }

        /// <summary>The attachments' list of the head (above), set when the head is built.</summary>
        private SfListView attachmentListView;

        // Totals cell: gross, discount, tax and net amounts of the quotation.
        private ViewCell CreateTotalsCell()
        {
            // Fetched once and shared by every amount binding in the cell, so all totals go
            // through the same decimal conversion.
            var decimalConverter = FindResource<IValueConverter>("DecimalConverter");

            // Gross
            var grossLabel = new Label { FontSize = 12, Text = "Gross: ", TextColor = Color.Green };
            Grid.SetColumn(grossLabel, 0);
            // Gross is display-only. Its value goes through the label's format behavior, not an
            // input.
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
            percentEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
            // Percent and amount are separate TwoWay fields. PercentChangeCommand fires on each
            // TextChanged, while AmountChangeCommand fires only on Unfocused, so the percent side
            // reacts to every keystroke.
            percentEntry.SetBinding(Entry.TextProperty, new Binding("SaleQuotation.DiscountPercent", BindingMode.TwoWay, decimalConverter));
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
            // Percent errors come from the DiscountPercent entry of the validation dictionary.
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
            // The amount side writes SaleQuotation.DiscountAmount through the same decimal
            // converter as the percent side.
            amountEntry.SetBinding(Entry.TextProperty, new Binding("SaleQuotation.DiscountAmount", BindingMode.TwoWay, decimalConverter));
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
            // Amount errors come from the DiscountAmount entry of the validation dictionary.
            BindValidation(amountLayout, "DiscountAmount");

            var discountInputs = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { percentLayout, percentSign, amountLayout }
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
            var taxAmountLabel = CreateAmountLabel("SaleQuotation.TaxAmount", decimalConverter);
            Grid.SetColumn(taxAmountLabel, 1);
            var taxRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { taxLabel, taxAmountLabel } };
            Grid.SetRow(taxRow, 2);

            // Has no children. It only adds an end-aligned empty row between tax and the net
            // lines.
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
            // The caption is formatted from the selected customer's currency code. A code of USD
            // reads "Net (USD):", and with no customer selected the binding has no value to
            // format.
            foreignNetLabel.SetBinding(Label.TextProperty, new Binding("SelectedCustomer.CurrencyCode", stringFormat: "Net ({0}):"));
            var foreignNetAmountLabel = CreateAmountLabel("SaleQuotation.NetInForgienCurrency", decimalConverter);
            var foreignNetRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { foreignNetLabel, foreignNetAmountLabel }
            };
            // The foreign-currency net, like its separator below, shows only under
            // ShowExchangeRate.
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
            // The base net caption reads the context's CurrencyCode, not the customer's, so the
            // two net lines can name different currencies.
            netLabel.SetBinding(Label.TextProperty, new Binding("CurrencyCode", stringFormat: "Net ({0}):"));

            var netAmountLabel = CreateAmountLabel("SaleQuotation.NetAmount", decimalConverter);
            netAmountLabel.FontAttributes = FontAttributes.Bold;
            Grid.SetColumn(netAmountLabel, 1);

            var netLayout = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.White,
                ErrorColor = Color.Red,
                FocusedColor = Color.Red,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputView = netAmountLabel
            };
            // The net amount is wrapped in an SfTextInputLayout only so a NetAmount validation
            // error can mark it. The label inside is not editable.
            BindValidation(netLayout, "NetAmount");

            var netRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { netLabel, netLayout }
            };

            // Rows stack vertically in this fixed order. Both foreign-currency rows sit between
            // tax and the base net.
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

            // Returned as a ViewCell so the totals can be placed where a cell is expected.
            return new ViewCell { View = outerGrid };
        }

        /// <summary>
        /// The label's own Text is not bound here. The value reaches only the
        /// DecimalFormatBehavior's Text property, through the given converter.
        /// </summary>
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
            // TwoWay mirrors the source binding mode. A label has no user input of its own to push
            // back.
            format.SetBinding(DecimalFormatBehavior.TextProperty, new Binding(path, BindingMode.TwoWay, converter));
            label.Behaviors.Add(format);
            return label;
        }

        /// <summary>
        /// Binds the behavior's Command by path, without a Source, and sets the event name as a
        /// plain string. A misspelt path or event name is therefore caught only at run time, not at
        /// compile time.
        /// </summary>
        private EventToCommandBehavior CreateCommandBehavior(string commandPath, string eventName)
        {
            var behavior = new EventToCommandBehavior();
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
            return behavior;
        }

        /// <summary>
        /// Drives an SfTextInputLayout's error state from one entry of the quotation's validation
        /// dictionary.
        /// </summary>
        private void BindValidation(SfTextInputLayout layout, string propertyName)
        {
            // For "DiscountPercent" this gives "SaleQuotation.ValidationErrors[DiscountPercent]",
            // an indexer path into the dictionary keyed by property name.
            string path = "SaleQuotation.ValidationErrors[" + propertyName + "]";
            layout.SetBinding(SfTextInputLayout.ErrorTextProperty,
                new Binding(path, converter: FindResource<IValueConverter>("FirstValidationErrorConverter")));
            // The same path feeds both properties. One converter turns it into the first message,
            // the other into the error flag, so text and flag stay in step.
            layout.SetBinding(SfTextInputLayout.HasErrorProperty,
                new Binding(path, converter: FindResource<IValueConverter>("ValidPropertyConverter")));
        }

        /// <summary>
        /// Resolves styles and converters used throughout the page by key.
        /// </summary>
        private T FindResource<T>(string key)
        {
            // Checks the page's own Resources first, so a page-level key shadows an
            // application-level one with the same name.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return (T)value;
            // Falls back to the application dictionary. Its indexer throws when the key is absent,
            // and the cast throws when the stored value is not a T.
            return (T)Application.Current.Resources[key];
        }
    }
}
