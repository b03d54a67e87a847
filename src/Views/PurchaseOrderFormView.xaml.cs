/*
 * Builds the purchase order form page in code on top of its XAML: once the XAML controls exist,
 * the constructor fills listView's header, right-swipe, item and footer templates, then adds
 * toolbar items for the running platform. The header is one StackLayout of inputs bound by path to
 * its binding context, which must expose a PurchaseOrder object plus lists, selections, flags and
 * commands. Three helpers are shared across the header: CreateCommandBehavior turns a control
 * event into a bound command, CreateErrorLabel shows a property's first validation message, and
 * FindResource supplies styles and converters. On Android, one save command serves several menu
 * items, each passing its own string parameter.
 */
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    /// <summary>
    /// Interaction logic for PurchaseOrderFormView.xaml
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderFormView : ContentPage
	{

		public PurchaseOrderFormView()
		{
			// This must run first because it creates listView from the XAML; setting the templates
			// below before it would dereference a null field.
			InitializeComponent();
            // The list's templates are built in code: header, delete swipe, line card and totals.
            listView.HeaderTemplate = CreateHeaderTemplate();
            listView.RightSwipeTemplate = CreateDeleteSwipeTemplate();
            listView.ItemTemplate = new DataTemplate(new OrderLineTemplate().LoadDataTemplate);
            listView.FooterTemplate = new DataTemplate(OnLoadDataTemplate);
            // The toolbar comes last and uses only NameEntry, the platform and ToolbarItems, not
            // the list templates.
            InitializeToolbar();
		}
        /// <summary>
        /// Used as the Source of every Command and IsVisible binding that InitializeToolbar
        /// creates.
        /// </summary>
        public object NameEntry { get; }

        /// <summary>
        /// Builds the order header above the lines: vendor, series and number, dates, currency,
        /// reference, master group, comments, attachments and the button that adds a line, bound
        /// to the form's view model.
        /// </summary>
        private DataTemplate CreateHeaderTemplate()
        {
            // The factory runs whenever the list asks for a header, so each call builds a fresh
            // set of controls and bindings. Paths such as "PurchaseOrder.Series" resolve against
            // the header's binding context.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Padding = new Thickness(5) };

                // Every style and converter lookup is cast with "as": a missing key or a value of
                // another type gives null, so the control keeps its default look instead of
                // throwing.
                var vendor = new SfAutoComplete { Watermark = "Vendor", DisplayMemberPath = "Name", Style = FindResource("SfAutoCompleteStyle") as Style };
                vendor.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("VendorList"));
                vendor.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedVendor", BindingMode.TwoWay));
                // The vendor uses its own IsVendorEnabled flag rather than the IsEnabled flag most
                // other inputs share, so it can be locked on its own.
                vendor.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsVendorEnabled"));
                // Raises VendorChangeCommand on the control's SelectionChanged event, alongside
                // the two-way SelectedVendor binding above.
                vendor.Behaviors.Add(CreateCommandBehavior("VendorChangeCommand", "SelectionChanged"));
                layout.Children.Add(vendor);
                // The key is "VendorId", not the bound "SelectedVendor". It has to match the key
                // used in PurchaseOrder.ValidationErrors, or this label never shows a message.
                layout.Children.Add(CreateErrorLabel("VendorId"));

                layout.Children.Add(CreateCaptionLabel("Series"));
                // Unlike most inputs, the series picker has no IsEnabled binding, so the IsEnabled
                // flag does not lock it.
                var series = new SfComboBox { Style = FindResource("SfComboBoxStyle") as Style };
                series.SetBinding(SfComboBox.DataSourceProperty, new Binding("SeriesList"));
                series.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedSeries", BindingMode.TwoWay));
                // The Text is bound to the order's stored series alongside the two-way
                // SelectedSeries binding on the selected item.
                series.SetBinding(SfComboBox.TextProperty, new Binding("PurchaseOrder.Series"));
                series.Behaviors.Add(CreateCommandBehavior("SeriesChangeCommand", "SelectionChanged"));
                layout.Children.Add(series);
                layout.Children.Add(CreateErrorLabel("Series"));

                var number = new Entry { Placeholder = "Auto Generated Number", Style = FindResource("EntryStyle") as Style };
                number.SetBinding(Entry.TextProperty, new Binding("PurchaseOrder.Number", BindingMode.TwoWay));
                number.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(number);
                layout.Children.Add(CreateErrorLabel("Number"));

                layout.Children.Add(CreateCaptionLabel("Date"));
                var date = new DatePicker { FontSize = 12, TextColor = Color.Black };
                // Both date pickers convert through the UtcToLocalDateTimeConverter resource in
                // both directions. If that key is missing, the binding runs with no converter.
                date.SetBinding(DatePicker.DateProperty, new Binding("PurchaseOrder.Date", BindingMode.TwoWay, FindResource("UtcToLocalDateTimeConverter") as IValueConverter));
                date.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(date);

                layout.Children.Add(CreateCaptionLabel("Receipt Date"));
                var receiptDate = new DatePicker { FontSize = 12, TextColor = Color.Black };
                receiptDate.SetBinding(DatePicker.DateProperty, new Binding("PurchaseOrder.ReceiptDate", BindingMode.TwoWay, FindResource("UtcToLocalDateTimeConverter") as IValueConverter));
                receiptDate.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(receiptDate);

                var currencyCaption = CreateCaptionLabel("Currency");
                // The caption and the combo box are both shown only while MultiCurrencyEnable is
                // true.
                currencyCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("MultiCurrencyEnable"));
                layout.Children.Add(currencyCaption);
                // IsEnabled is set to false once and never bound, so the currency cannot be picked
                // here. The two-way SelectedCurrency binding still displays the view model's
                // choice.
                var currency = new SfComboBox { DisplayMemberPath = "Code", IsEnabled = false, Style = FindResource("SfComboBoxStyle") as Style };
                currency.SetBinding(SfComboBox.DataSourceProperty, new Binding("CurrencyList"));
                currency.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedCurrency", BindingMode.TwoWay));
                currency.SetBinding(VisualElement.IsVisibleProperty, new Binding("MultiCurrencyEnable"));
                layout.Children.Add(currency);

                var exchangeRate = new Entry { Placeholder = "Exchange Rate", Keyboard = Keyboard.Numeric, Style = FindResource("EntryStyle") as Style };
                // DecimalConverter maps between the entry's text and the order's exchange rate in
                // both directions.
                exchangeRate.SetBinding(Entry.TextProperty, new Binding("PurchaseOrder.ExchangeRate", BindingMode.TwoWay, FindResource("DecimalConverter") as IValueConverter));
                // Visibility follows ShowExchangeRate, a separate flag from MultiCurrencyEnable,
                // so the rate can be hidden while the currency shows.
                exchangeRate.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));
                exchangeRate.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                // Bound to Unfocused, so ExchangeRateChangeCommand runs once when the user leaves
                // the field rather than on every keystroke.
                exchangeRate.Behaviors.Add(CreateCommandBehavior("ExchangeRateChangeCommand", "Unfocused"));
                layout.Children.Add(exchangeRate);
                layout.Children.Add(CreateErrorLabel("ExchangeRate"));
                var exchangeRateMessage = new Label { FontSize = 12, TextColor = Color.Gray };
                exchangeRateMessage.SetBinding(Label.TextProperty, new Binding("PurchaseOrder.ExchangeRateMessage"));
                // The explanatory message under the rate uses the same ShowExchangeRate flag, so
                // the two appear and hide together.
                exchangeRateMessage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));
                layout.Children.Add(exchangeRateMessage);

                var reference = new Entry { Placeholder = "Reference", Style = FindResource("EntryStyle") as Style };
                reference.SetBinding(Entry.TextProperty, new Binding("PurchaseOrder.Reference", BindingMode.TwoWay));
                reference.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(reference);

                var masterGroupCaption = new Label { FontSize = 12, TextColor = Color.Green };
                // The caption text is bound rather than fixed, so the view model supplies the
                // group's label.
                masterGroupCaption.SetBinding(Label.TextProperty, new Binding("MasterGroupCaption"));
                masterGroupCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
                layout.Children.Add(masterGroupCaption);
                var masterGroup = new SfComboBox { DisplayMemberPath = "Name", Style = FindResource("SfComboBoxStyle") as Style };
                masterGroup.SetBinding(SfComboBox.DataSourceProperty, new Binding("MasterGroupsList"));
                masterGroup.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedMasterGroup", BindingMode.TwoWay));
                masterGroup.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                masterGroup.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
                masterGroup.Behaviors.Add(CreateCommandBehavior("MasterGroupChangeCommand", "SelectionChanged"));
                layout.Children.Add(masterGroup);
                // The master group error does not use CreateErrorLabel. It is driven by the
                // separate MasterGroupValidateLabel and MasterGroupValidateToggle properties, not
                // by PurchaseOrder.ValidationErrors.
                var masterGroupError = new Label { FontSize = 12, TextColor = Color.Red };
                masterGroupError.SetBinding(Label.TextProperty, new Binding("MasterGroupValidateLabel"));
                masterGroupError.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupValidateToggle"));
                layout.Children.Add(masterGroupError);

                var comments = new Editor { Placeholder = "Comments", HeightRequest = 60, Style = FindResource("Editor") as Style };
                comments.SetBinding(Editor.TextProperty, new Binding("PurchaseOrder.Comments", BindingMode.TwoWay));
                comments.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(comments);
                layout.Children.Add(CreateErrorLabel("Comments"));

                var attach = new Button { Text = "Attachments" };
                // This button has no IsEnabled or IsVisible binding, so TakeAttachment stays
                // reachable even when the other inputs are disabled.
                attach.SetBinding(Button.CommandProperty, new Binding("TakeAttachment"));
                layout.Children.Add(attach);
                var attachments = new StackLayout();
                // BindableLayout builds one row from the template below for each item in
                // PurchaseOrder.Attachments.
                attachments.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PurchaseOrder.Attachments"));
                BindableLayout.SetItemTemplate(attachments, new DataTemplate(() =>
                {
                    var row = new StackLayout { Orientation = StackOrientation.Horizontal };
                    var name = new Label { FontSize = 14, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
                    name.SetBinding(Label.TextProperty, new Binding("Name"));
                    row.Children.Add(name);
                    var options = new Button { Text = "..." };
                    // Each row's binding context is the attachment item itself. The
                    // AttachmentOptions command is therefore read from listView's BindingContext
                    // through an explicit source.
                    options.SetBinding(Button.CommandProperty, new Binding("BindingContext.AttachmentOptions", source: listView));
                    // The "." path passes the row's attachment item itself as the command
                    // parameter.
                    options.SetBinding(Button.CommandParameterProperty, new Binding("."));
                    row.Children.Add(options);
                    return row;
                }));
                layout.Children.Add(attachments);

                var addDetail = new SfButton { Text = "Add Product Detail", Style = FindResource("SfDetailButton") as Style };
                addDetail.SetBinding(SfButton.CommandProperty, new Binding("PurchaseOrderDetailCommand"));
                // The border color is bound, so the view model can restyle the button, for example
                // when no lines have been added.
                addDetail.SetBinding(SfButton.BorderColorProperty, new Binding("PurchaseOrderDetailButtonBorderColor"));
                // Visibility follows IsEnabled, so the add-line button disappears whenever the
                // form's inputs are disabled.
                addDetail.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled"));
                layout.Children.Add(addDetail);
                return layout;
            });
        }

        /// <summary>
        /// Creates a new behavior on each call. eventName is the event name on the attached
        /// control, such as "SelectionChanged" or "Unfocused", and commandPath is the binding path
        /// of the command that event raises.
        /// </summary>
        private EventToCommandBehavior CreateCommandBehavior(string commandPath, string eventName)
        {
            var behavior = new EventToCommandBehavior { EventName = eventName };
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            return behavior;
        }

        /// <summary>
        /// Plain small green caption with fixed text, placed above pickers that have no placeholder
        /// of their own.
        /// </summary>
        private Label CreateCaptionLabel(string text)
        {
            return new Label { FontSize = 12, Text = text, TextColor = Color.Green };
        }

        /// <summary>
        /// For "Series" the path becomes "PurchaseOrder.ValidationErrors[Series]", an indexer
        /// lookup by that key. Both bindings read the same entry.
        /// </summary>
        private Label CreateErrorLabel(string propertyName)
        {
            var errorPath = "PurchaseOrder.ValidationErrors[" + propertyName + "]";
            var label = new Label { FontSize = 12, TextColor = Color.Red };
            // Visibility comes from the ValidPropertyConverter resource and the text from
            // FirstValidationErrorConverter. The label shows or hides and picks its message from
            // one errors entry.
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(errorPath, converter: FindResource("ValidPropertyConverter") as IValueConverter));
            label.SetBinding(Label.TextProperty, new Binding(errorPath, converter: FindResource("FirstValidationErrorConverter") as IValueConverter));
            return label;
        }

        /// <summary>
        /// Looks in the page resources first, then the application resources; null when the key
        /// is in neither.
        /// </summary>
        private object FindResource(string key)
        {
            // The page's own Resources are checked first, so a page-level key overrides an
            // application-level key of the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The null-conditional covers the case where no Application is running yet. In that
            // case the lookup falls through to null.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        void InitializeToolbar()
        {
            

            // Only iOS and Android have cases. On any other platform no toolbar items are added.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:

                    // On iOS a single primary icon item runs DisplayActionSheetCommand.
                    var displayActionSheet = new Controls.BindableToolbarItem();
                    displayActionSheet.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                    // IsVisible is set directly to true rather than bound, unlike every Android
                    // item.
                    displayActionSheet.IsVisible = true;
                    displayActionSheet.IconImageSource = "toolbar.png";
                    displayActionSheet.Order = ToolbarItemOrder.Primary;
                    ToolbarItems.Add(displayActionSheet);

                    break;
                case Device.Android:
                    // Each Android item is Secondary, so it goes into the overflow menu. Items
                    // appear in the order they are added below.
                    var SaveAndClose = new Controls.BindableToolbarItem();
                    SaveAndClose.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    // A binding with a literal Source and no Path passes that string itself as
                    // CommandParameter. SaveCommand gets "SaveAndClose", "SaveAndNew",
                    // "SaveAndContinue", "SaveAndApprove" or "Revise" depending on the item
                    // tapped.
                    SaveAndClose.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndClose" });
                    // The four save items all use ShowSaveButton for visibility, so they appear or
                    // hide as a group.
                    SaveAndClose.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    SaveAndClose.Order = ToolbarItemOrder.Secondary;
                    SaveAndClose.Text = "Save And Close";
                    ToolbarItems.Add(SaveAndClose);

                    var SaveAndNew = new Controls.BindableToolbarItem();
                    SaveAndNew.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    SaveAndNew.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndNew" });
                    SaveAndNew.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    SaveAndNew.Order = ToolbarItemOrder.Secondary;
                    SaveAndNew.Text = "Save And New";
                    ToolbarItems.Add(SaveAndNew);

                    var SaveAndContinue = new Controls.BindableToolbarItem();
                    SaveAndContinue.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    SaveAndContinue.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndContinue" });
                    SaveAndContinue.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    SaveAndContinue.Order = ToolbarItemOrder.Secondary;
                    SaveAndContinue.Text = "Save And Continue Edit";
                    ToolbarItems.Add(SaveAndContinue);

                    var SaveAndApprove = new Controls.BindableToolbarItem();
                    SaveAndApprove.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    SaveAndApprove.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndApprove" });
                    SaveAndApprove.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    SaveAndApprove.Order = ToolbarItemOrder.Secondary;
                    SaveAndApprove.Text = "Save And Approve";
                    ToolbarItems.Add(SaveAndApprove);

                    var PurchaseInvoice = new Controls.BindableToolbarItem();
                    // Has no CommandParameter binding. Visibility follows its own
                    // ShowCreateInvoiceButton flag.
                    PurchaseInvoice.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "CreatePurchaseInvoiceCommand" });
                    PurchaseInvoice.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCreateInvoiceButton" });
                    PurchaseInvoice.Order = ToolbarItemOrder.Secondary;
                    PurchaseInvoice.Text = "Create Purchase Invoice";
                    ToolbarItems.Add(PurchaseInvoice);

                    var PurchaseDelivery = new Controls.BindableToolbarItem();
                    // The item labelled "Create Good Receiving" runs CreatePurchaseReceiptCommand
                    // and is shown by ShowCreateDeliveryButton.
                    PurchaseDelivery.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "CreatePurchaseReceiptCommand" });
                    PurchaseDelivery.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCreateDeliveryButton" });
                    PurchaseDelivery.Order = ToolbarItemOrder.Secondary;
                    PurchaseDelivery.Text = "Create Good Receiving";
                    ToolbarItems.Add(PurchaseDelivery);

                    var Pending = new Controls.BindableToolbarItem();
                    // Pending and Approve below use different visibility flags:
                    // ShowPendingOptionButton here and ShowOptionButton for Approve.
                    Pending.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsPendingCommand" });
                    Pending.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowPendingOptionButton" });
                    Pending.Order = ToolbarItemOrder.Secondary;
                    Pending.Text = "Pending";
                    ToolbarItems.Add(Pending);

                    var Approve = new Controls.BindableToolbarItem();
                    Approve.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsApprovedCommand" });
                    Approve.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowOptionButton" });
                    Approve.Order = ToolbarItemOrder.Secondary;
                    Approve.Text = "Approve";
                    ToolbarItems.Add(Approve);

                    var Revise = new Controls.BindableToolbarItem();
                    // This "Revise" item goes through SaveCommand with the "Revise" parameter and
                    // is shown by ShowReviseButton.
                    Revise.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    Revise.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "Revise" });
                    Revise.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowReviseButton" });
                    Revise.Order = ToolbarItemOrder.Secondary;
                    Revise.Text = "Revise";
                    ToolbarItems.Add(Revise);

                    var ReviseApproved = new Controls.BindableToolbarItem();
                    // A second item also labelled "Revise" runs OpenReviseCommand and is shown by
                    // ShowReviseButtonApproved. Which "Revise" the user sees depends on those two
                    // flags.
                    ReviseApproved.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "OpenReviseCommand" });
                    ReviseApproved.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowReviseButtonApproved" });
                    ReviseApproved.Order = ToolbarItemOrder.Secondary;
                    ReviseApproved.Text = "Revise";
                    ToolbarItems.Add(ReviseApproved);

                    var Cancelled = new Controls.BindableToolbarItem();
                    // The status items are each shown by their own flag: ShowCancelButton here and
                    // ShowCompletedButton for Completed.
                    Cancelled.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsCancelledCommand" });
                    Cancelled.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCancelButton" });
                    Cancelled.Order = ToolbarItemOrder.Secondary;
                    Cancelled.Text = "Cancelled";
                    ToolbarItems.Add(Cancelled);

                    var Completed = new Controls.BindableToolbarItem();
                    Completed.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsCompletedCommand" });
                    Completed.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCompletedButton" });
                    Completed.Order = ToolbarItemOrder.Secondary;
                    Completed.Text = "Completed";
                    ToolbarItems.Add(Completed);


                    var CopyPurchaseOrder = new Controls.BindableToolbarItem();
                    CopyPurchaseOrder.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "CopyPurchaseOrderCommand" });
                    // Copy, Download PDF and Send all use ShowCopyPrintButton for visibility, so
                    // these three appear together.
                    CopyPurchaseOrder.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    CopyPurchaseOrder.Order = ToolbarItemOrder.Secondary;
                    CopyPurchaseOrder.Text = "Copy";
                    ToolbarItems.Add(CopyPurchaseOrder);

                    var PDF = new Controls.BindableToolbarItem();
                    // Runs PDFCommand with no parameter.
                    PDF.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                    PDF.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    PDF.Order = ToolbarItemOrder.Secondary;
                    PDF.Text = "Download PDF";
                    ToolbarItems.Add(PDF);

                    var Send1 = new Controls.BindableToolbarItem();
                    // Runs SendCommand with no parameter. This is the last item added, so it sits
                    // at the end of the overflow menu.
                    Send1.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                    Send1.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    Send1.Order = ToolbarItemOrder.Secondary;
                    Send1.Text = "Send";
                    ToolbarItems.Add(Send1);


                    break;
            }
        }
    }
}
