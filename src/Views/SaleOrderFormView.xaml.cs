/*
 * Builds the sale order form page in code. The constructor loads the XAML and then adds toolbar
 * items chosen by Device.RuntimePlatform. CreateHeaderView assembles the input controls that sit
 * above the order's lines. Nearly every control is tied by binding paths to properties and
 * commands of the page's binding context, so edits flow two-way into SaleOrder and user events
 * become command calls. Field validation text is read from SaleOrder.ValidationErrors, keyed by
 * field name and passed through two shared converters. The one field the page keeps is the
 * attachment list, handed back while the header is built.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderFormView : ContentPage
    {
        /// <summary>
        /// Used as the Source of every toolbar binding in AddToolbarItem; as written, the getter
        /// returns null whenever it is read.
        /// </summary>
        public object NameEntry
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// AddToolbarItem runs after InitializeComponent, so its items are appended after any
        /// ToolbarItems the XAML already declared.
        /// </summary>
        public SaleOrderFormView()
        {
            InitializeComponent();
            AddToolbarItem();
        }

        /// <summary>
        /// All sixteen items are created up front, but only the ones in the branch matching the
        /// running platform are configured and added; the rest are dropped when the method returns.
        /// </summary>
        private void AddToolbarItem()
        {
            LorroTix.Controls.BindableToolbarItem iOSMoreToolbarItem = new LorroTix.Controls.BindableToolbarItem();
            BindableToolbarItem iOSSaveToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSSaveAndNewToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSSaveAndContinueToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSSaveAndApproveToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSInvoiceToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSDeliveryToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSPendingToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSApproveToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSReviseToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSReviseApproveToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSCancelledToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSCompletedToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSCopyToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSPdfToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSSendToolbarItem = new BindableToolbarItem();
            // The comparison is on the exact platform strings, so any platform other than "iOS" or
            // "Android" gets no items from this method.
            string platform= Device.RuntimePlatform;
            switch(platform){
                // iOS shows one primary icon item whose command opens an action sheet, instead of
                // listing each action in the toolbar.
                case "iOS":
                    // --- More options (ActionSheet) ---
                    iOSMoreToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "DisplayActionSheetCommand" });
                    iOSMoreToolbarItem.IsVisible = true;
                    iOSMoreToolbarItem.IconImageSource = "toolbar.png";
                    iOSMoreToolbarItem.Order = ToolbarItemOrder.Primary;
                    this.ToolbarItems.Add(iOSMoreToolbarItem);
                    break;
                // Android lists every action as a secondary (overflow) item. Each item's IsVisible
                // is bound to its own flag, so the binding source decides which actions show for
                // the order's current state.
                case "Android":
                    // --- Save ---
                    iOSSaveToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    // A Binding with a Source but no Path yields the source itself, so the
                    // parameter is the string "SaveAndClose". The four save items share
                    // SaveCommand and ShowSaveButton and differ only by this string.
                    iOSSaveToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndClose" });
                    iOSSaveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    iOSSaveToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSSaveToolbarItem.Text = "Save And Close";
                    this.ToolbarItems.Add(iOSSaveToolbarItem);

                    // --- Save ---
                    iOSSaveAndNewToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    // Same SaveCommand as above; tapping "Save And New" passes "SaveAndNew" as the
                    // command parameter.
                    iOSSaveAndNewToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndNew" });
                    iOSSaveAndNewToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    iOSSaveAndNewToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSSaveAndNewToolbarItem.Text = "Save And New";
                    this.ToolbarItems.Add(iOSSaveAndNewToolbarItem);

                    // --- Save ---
                    iOSSaveAndContinueToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    // Passes "SaveAndContinue" to SaveCommand, shown only while ShowSaveButton is
                    // true.
                    iOSSaveAndContinueToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndContinue" });
                    iOSSaveAndContinueToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    iOSSaveAndContinueToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSSaveAndContinueToolbarItem.Text = "Save And Continue Edit";
                    this.ToolbarItems.Add(iOSSaveAndContinueToolbarItem);

                    // --- Save ---
                    iOSSaveAndApproveToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    // Passes "SaveAndApprove" to SaveCommand, so one command handles all four save
                    // variants by inspecting the parameter.
                    iOSSaveAndApproveToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndApprove" });
                    iOSSaveAndApproveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    iOSSaveAndApproveToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSSaveAndApproveToolbarItem.Text = "Save And Approve";
                    this.ToolbarItems.Add(iOSSaveAndApproveToolbarItem);

                    // --- Invoice ---
                    iOSInvoiceToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CreateSaleInvoiceCommand" });
                    // Visibility is gated by ShowCreateInvoiceButton, independent of the save
                    // flag.
                    iOSInvoiceToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCreateInvoiceButton" });
                    iOSInvoiceToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSInvoiceToolbarItem.Text = "Create Sale Invoice";
                    this.ToolbarItems.Add(iOSInvoiceToolbarItem);

                    // --- Delivery ---
                    iOSDeliveryToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CreateSaleDeliveryCommand" });
                    iOSDeliveryToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCreateDeliveryButton" });
                    iOSDeliveryToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSDeliveryToolbarItem.Text = "Create Sale Delivery";
                    this.ToolbarItems.Add(iOSDeliveryToolbarItem);

                    // --- Pending ---
                    iOSPendingToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsPendingCommand" });
                    iOSPendingToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowPendingOptionButton" });
                    iOSPendingToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSPendingToolbarItem.Text = "Pending";
                    this.ToolbarItems.Add(iOSPendingToolbarItem);

                    // --- Approved ---
                    iOSApproveToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsApprovedCommand" });
                    // The approve item is gated by ShowOptionButton, while the pending item above
                    // uses ShowPendingOptionButton, so the two can show separately.
                    iOSApproveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowOptionButton" });
                    iOSApproveToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSApproveToolbarItem.Text = "Approve";
                    this.ToolbarItems.Add(iOSApproveToolbarItem);

                    // --- Revise in progress---
                    iOSReviseToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    // This "Revise" item reuses SaveCommand with the "Revise" parameter and is
                    // gated by ShowReviseButton.
                    iOSReviseToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "Revise" });
                    iOSReviseToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowReviseButton" });
                    iOSReviseToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSReviseToolbarItem.Text = "Revise";
                    this.ToolbarItems.Add(iOSReviseToolbarItem);

                    // --- Revise in after approve---
                    iOSReviseApproveToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "OpenReviseCommand" });
                    // This second item also reads "Revise" but runs OpenReviseCommand and is gated
                    // by ShowReviseButtonApproved. The two flags pick which of the same-titled
                    // items appears.
                    iOSReviseApproveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowReviseButtonApproved" });
                    iOSReviseApproveToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSReviseApproveToolbarItem.Text = "Revise";
                    this.ToolbarItems.Add(iOSReviseApproveToolbarItem);

                    // --- Cancelled ---
                    iOSCancelledToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsCancelledCommand" });
                    iOSCancelledToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCancelButton" });
                    iOSCancelledToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSCancelledToolbarItem.Text = "Cancelled";
                    this.ToolbarItems.Add(iOSCancelledToolbarItem);

                    // --- Completed ---
                    iOSCompletedToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsCompletedCommand" });
                    iOSCompletedToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCompletedButton" });
                    iOSCompletedToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSCompletedToolbarItem.Text = "Completed";
                    this.ToolbarItems.Add(iOSCompletedToolbarItem);

                    // --- Copy ---
                    iOSCopyToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CopySaleOrderCommand" });
                    // Copy, PDF and Send all share the ShowCopyPrintButton flag, so they appear
                    // and disappear together.
                    iOSCopyToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    iOSCopyToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSCopyToolbarItem.Text = "Copy";
                    this.ToolbarItems.Add(iOSCopyToolbarItem);

                    // --- PDF ---
                    iOSPdfToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "PDFCommand" });
                    iOSPdfToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    iOSPdfToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSPdfToolbarItem.Text = "Download PDF";
                    this.ToolbarItems.Add(iOSPdfToolbarItem);

                    // --- Send ---
                    iOSSendToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SendCommand" });
                    iOSSendToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    iOSSendToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSSendToolbarItem.Text = "Send";
                    this.ToolbarItems.Add(iOSSendToolbarItem);
                    break;
                // Unmatched platforms fall through with an empty toolbar from this method.
                default:
                    break;

            }

            
        }

        /// <summary>The attachments' list of the head, set when the head is built.</summary>
        private SfListView attachmentListView;

        // The order's own fields above its lines: customer, series and number, dates, reference,
        // master group, currency and exchange rate, comments, the attachments (their button and
        // list) and the button that adds a line.
        private View CreateHeaderView()
        {
            // Both converters are resolved once and reused by every validation binding below. The
            // first converter turns an error entry into its message text, and the second turns it
            // into a bool for HasError or IsVisible.
            var firstError = FindConverter("FirstValidationErrorConverter");
            var validProperty = FindConverter("ValidPropertyConverter");
            var inputStyle = FindItemResource<Style>("sftextInputLayoutStyle");

            // Wraps a control in an SfTextInputLayout with the shared style and binds its enabled
            // state to IsEnabled. A non-null errorKey adds error bindings; for "Number" the path
            // becomes "SaleOrder.ValidationErrors[Number]". A null key leaves the layout with no
            // error display at all.
            SfTextInputLayout Input(string hint, View inputView, string errorKey)
            {
                var input = new SfTextInputLayout { Hint = hint, Style = inputStyle, InputView = inputView };
                input.SetBinding(IsEnabledProperty, new Binding("IsEnabled"));
                if (errorKey != null)
                {
                    input.ErrorColor = Color.Red;
                    input.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("SaleOrder.ValidationErrors[" + errorKey + "]", converter: firstError));
                    input.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("SaleOrder.ValidationErrors[" + errorKey + "]", converter: validProperty));
                }
                return input;
            }
            // Forwards the named event of the control to the command at commandPath. The path is
            // resolved against the behavior's binding context, so no source is given here.
            EventToCommandBehavior Command(string commandPath, string eventName)
            {
                var behavior = new EventToCommandBehavior { EventName = eventName };
                behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
                return behavior;
            }

            // The customer picker is not wrapped by Input. Its error therefore goes in a separate
            // red label below it, and its enabled state follows IsCustomerEnabled rather than
            // IsEnabled.
            var customer = new SfAutoComplete { DisplayMemberPath = "Name", DropDownItemHeight = 40, MaximumDropDownHeight = 150, Watermark = "Customer", Style = FindItemResource<Style>("SfAutoCompleteStyle") };
            customer.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("CustomerList"));
            customer.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedCustomer", BindingMode.TwoWay));
            customer.SetBinding(IsEnabledProperty, new Binding("IsCustomerEnabled"));
            // Two commands are attached: one fires when a list item is selected, the other fires
            // on every change to the typed value.
            customer.Behaviors.Add(Command("CustomerChangeCommand", "SelectionChanged"));
            customer.Behaviors.Add(Command("CustomerValueCommand", "ValueChanged"));
            var customerError = new Label { FontSize = 12, TextColor = Color.Red, Style = FindItemResource<Style>("AutoCompleteValidationStyle") };
            // The label's text and visibility both read the CustomerId entry, so the label is
            // hidden when that entry converts to false.
            customerError.SetBinding(Label.TextProperty, new Binding("SaleOrder.ValidationErrors[CustomerId]", converter: firstError));
            customerError.SetBinding(IsVisibleProperty, new Binding("SaleOrder.ValidationErrors[CustomerId]", converter: validProperty));

            var series = new SfComboBox { Style = FindItemResource<Style>("SfComboBoxStyle") };
            series.SetBinding(SfComboBox.DataSourceProperty, new Binding("SeriesList"));
            series.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedSeries", BindingMode.TwoWay));
            // Text is bound separately from SelectedItem so the combo shows SaleOrder.Series, even
            // when no item in SeriesList is selected.
            series.SetBinding(SfComboBox.TextProperty, new Binding("SaleOrder.Series"));
            series.Behaviors.Add(Command("SeriesChangeCommand", "SelectionChanged"));
            var number = new Entry { Style = FindItemResource<Style>("EntryStyle") };
            number.SetBinding(Entry.TextProperty, new Binding("SaleOrder.Number", BindingMode.TwoWay));
            var seriesAndNumber = new Grid { RowSpacing = 0 };
            // Star widths 35 and 65 split the row proportionally: series takes 35% and the number
            // takes 65%.
            seriesAndNumber.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
            seriesAndNumber.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });
            seriesAndNumber.Children.Add(Input("Series", series, null), 0, 0);
            // Only the number half carries a validation key; the series half passes null and never
            // shows an error.
            seriesAndNumber.Children.Add(Input("Auto Generated Number", number, "Number"), 1, 0);

            var date = new DatePicker { FontSize = 12, TextColor = Color.Black, Style = FindItemResource<Style>("NullableDatePicker") };
            // Both dates round-trip through the same converter, so the picker shows a local date
            // while the bound value goes back through the converter on each change.
            date.SetBinding(DatePicker.DateProperty, new Binding("SaleOrder.Date", BindingMode.TwoWay, FindConverter("UtcToLocalDateTimeConverter")));
            var deliveryDate = new DatePicker { FontSize = 12, TextColor = Color.Black, Style = FindItemResource<Style>("NullableDatePicker") };
            deliveryDate.SetBinding(DatePicker.DateProperty, new Binding("SaleOrder.DeliveryDate", BindingMode.TwoWay, FindConverter("UtcToLocalDateTimeConverter")));
            var reference = new Entry { Style = FindItemResource<Style>("EntryStyle") };
            reference.SetBinding(Entry.TextProperty, new Binding("SaleOrder.Reference", BindingMode.TwoWay));

            var masterGroup = new SfComboBox { DisplayMemberPath = "Name", Style = FindItemResource<Style>("SfComboBoxStyle") };
            masterGroup.SetBinding(SfComboBox.DataSourceProperty, new Binding("MasterGroupsList"));
            masterGroup.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedMasterGroup", BindingMode.TwoWay));
            masterGroup.Behaviors.Add(Command("MasterGroupChangeCommand", "SelectionChanged"));
            // Built with a null hint because the caption is bound from MasterGroupCaption in the
            // next line. The whole input hides when MasterGroupEnable is false.
            var masterGroupInput = Input(null, masterGroup, null);
            masterGroupInput.SetBinding(SfTextInputLayout.HintProperty, new Binding("MasterGroupCaption"));
            masterGroupInput.SetBinding(IsVisibleProperty, new Binding("MasterGroupEnable"));
            // Master group errors come from MasterGroupValidateLabel and
            // MasterGroupValidateToggle, not from SaleOrder.ValidationErrors.
            var masterGroupError = new Label { FontSize = 12, TextColor = Color.Red };
            masterGroupError.SetBinding(Label.TextProperty, new Binding("MasterGroupValidateLabel"));
            masterGroupError.SetBinding(IsVisibleProperty, new Binding("MasterGroupValidateToggle"));

            var currency = new SfComboBox { DisplayMemberPath = "Name", Style = FindItemResource<Style>("SfComboBoxStyle") };
            currency.SetBinding(SfComboBox.DataSourceProperty, new Binding("CurrencyList"));
            currency.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedCurrency", BindingMode.TwoWay));
            // Built directly rather than through Input. IsEnabled is set to false and not bound,
            // so the currency shown here does not follow the form's IsEnabled.
            var currencyInput = new SfTextInputLayout { Hint = "Currency", IsEnabled = false, Style = inputStyle, InputView = currency };
            currencyInput.SetBinding(IsVisibleProperty, new Binding("MultiCurrencyEnable"));

            // A numeric keyboard and a 9-character cap limit input. The value reaches
            // SaleOrder.ExchangeRate two-way through DecimalConverter.
            var exchangeRate = new Entry { Keyboard = Keyboard.Numeric, MaxLength = 9, Style = FindItemResource<Style>("EntryStyle") };
            exchangeRate.SetBinding(Entry.TextProperty, new Binding("SaleOrder.ExchangeRate", BindingMode.TwoWay, FindConverter("DecimalConverter")));
            // ExchangeRateChangeCommand fires when the entry loses focus, not on each keystroke.
            exchangeRate.Behaviors.Add(Command("ExchangeRateChangeCommand", "Unfocused"));
            var exchangeRateInput = Input("Exchange Rate", exchangeRate, "ExchangeRate");
            exchangeRateInput.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The message label sits to the right of the input. The input is set to FillAndExpand
            // so it takes the space the label leaves.
            var exchangeRateMessage = new Label { Margin = new Thickness(5, 20, 5, 5), TextColor = Color.FromHex("#5DE191"), Style = FindItemResource<Style>("HeadingLableFont") };
            exchangeRateMessage.SetBinding(Label.TextProperty, new Binding("SaleOrder.ExchangeRateMessage"));
            var exchangeRateRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { exchangeRateInput, exchangeRateMessage } };
            // Visibility is set on the row, so the input and its message hide together.
            exchangeRateRow.SetBinding(IsVisibleProperty, new Binding("ShowExchangeRate"));

            var comments = new Editor { Style = FindItemResource<Style>("Editor") };
            comments.SetBinding(Editor.TextProperty, new Binding("SaleOrder.Comments", BindingMode.TwoWay));

            // Create both returns the section view and writes its list into attachmentListView
            // through the out parameter.
            var attachments = AttachmentSection.Create("SaleOrder.Attachments", CreateAttachmentItemTemplate(), out attachmentListView);

            var addDetail = new SfButton { Text = "Add Product Detail", Style = FindItemResource<Style>("SfDetailButton") };
            // The button's border color and command both come from the binding context.
            addDetail.SetBinding(SfButton.CommandProperty, new Binding("SaleOrderDetailCommand"));
            addDetail.SetBinding(SfButton.BorderColorProperty, new Binding("SaleOrderDetailButtonBorderColor"));
            addDetail.SetBinding(IsEnabledProperty, new Binding("IsEnabled"));
            // IsVisible and IsEnabled share one flag, so when the form is not editable the button
            // is hidden rather than just greyed out.
            addDetail.SetBinding(IsVisibleProperty, new Binding("IsEnabled"));

            // Child order here is the top-to-bottom order on screen. Each error label directly
            // follows the control it belongs to.
            return new StackLayout
            {
                BackgroundColor = Color.White,
                Children =
                {
                    customer, customerError, seriesAndNumber,
                    Input("Date", date, null), Input("Delivery Date", deliveryDate, null), Input("Reference", reference, null),
                    masterGroupInput, masterGroupError, currencyInput, exchangeRateRow,
                    Input("Comments", comments, "Comments"), attachments, addDetail
                }
            };
        }
    }
}
