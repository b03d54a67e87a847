/*
 * Builds a sale delivery form page: a list whose header holds the delivery's fields, and a
 * platform-specific set of toolbar actions bound to commands. The constructor first loads the
 * XAML, then installs templates on listView and the Confirmation popup, then adds toolbar items.
 * On iOS it adds one icon, and on Android a set of menu entries whose visibility flags and command
 * parameters come from bindings. The header controls are built in code by small helpers that wire
 * events to commands and bind error labels to the delivery's validation errors.
 */
using System;
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;
using LorroTix.ViewModels;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleDeliveryFormView : ContentPage
    {
        /// <summary>
        /// Get-only, so it can be set only during construction; every toolbar binding in the
        /// constructor names it as its binding source.
        /// </summary>
        public object NameEntry { get; }

        /// <summary>
        /// Order matters here: the XAML, then the templates, then the toolbar items, which need
        /// Confirmation to exist when they are bound.
        /// </summary>
        public SaleDeliveryFormView()
        {
            // listView and Confirmation are created by the XAML load, so every template assignment
            // below must come after this call.
            InitializeComponent();
            // The list's and the confirmation popup's templates are built in code.
            listView.HeaderTemplate = CreateHeaderTemplate();
            // Passing a method group makes a DataTemplate that calls LoadDeleteItemTemplate each
            // time it needs a new swipe view, rather than sharing one view instance.
            listView.RightSwipeTemplate = new DataTemplate(LoadDeleteItemTemplate);
            listView.ItemTemplate = CreateItemTemplate();
            // The popup's header and content use the same factory-delegate pattern as the swipe
            // template.
            Confirmation.PopupView.HeaderTemplate = new DataTemplate(LoadConfirmationPopupHeaderTemplate);
            Confirmation.PopupView.ContentTemplate = new DataTemplate(LoadConfirmationPopupContentTemplate);
            // Only iOS and Android match a case; on any other platform the page ends with no
            // toolbar items.
            switch (Device.RuntimePlatform)
            {
                // iOS gets a single always-visible primary icon that hands all actions to one
                // command instead of listing them.
                case Device.iOS:
                    {
                        var tool = new BindableToolbarItem()
                        {
                            IsVisible = true,
                            IconImageSource = "toolbar.png",
                            Order = ToolbarItemOrder.Primary,
                        };
                        tool.SetBinding(MenuItem.CommandProperty, new Binding("DisplayActionSheetCommand", source: NameEntry));
                        // Binding to "." with Confirmation as the source makes the command
                        // parameter the popup object itself, so the command can show confirmation
                        // UI.
                        tool.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: Confirmation));

                        ToolbarItems.Add(tool);
                    }

                    break;

                // Android lists each action as a secondary (overflow) menu entry, and each entry
                // binds its own visibility flag so the view model decides which entries show.
                case Device.Android:
                    {
                        var SaveAndClose = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Save And Close"
                        };
                        SaveAndClose.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
                        // A "." binding whose source is a string yields that string, so
                        // SaveCommand receives "SaveAndClose" here; the entries below differ only
                        // in this parameter.
                        SaveAndClose.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: "SaveAndClose"));
                        SaveAndClose.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

                        ToolbarItems.Add(SaveAndClose);


                        var SaveAndNew = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Save And New"
                        };
                        SaveAndNew.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
                        SaveAndNew.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: "SaveAndNew"));
                        SaveAndNew.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

                        ToolbarItems.Add(SaveAndNew);


                        var SaveAndContinueEdit = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Save And Continue Edit"
                        };
                        SaveAndContinueEdit.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
                        // The parameter is "SaveAndContinue", not the displayed text "Save And
                        // Continue Edit", so the command's string matching must use this value.
                        SaveAndContinueEdit.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: "SaveAndContinue"));
                        SaveAndContinueEdit.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

                        ToolbarItems.Add(SaveAndContinueEdit);


                        var SaveAndApprove = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Save And Approve"
                        };
                        SaveAndApprove.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
                        // Unlike the plain save entries, this passes a Tuple of a string and the
                        // Confirmation popup, so SaveCommand must handle both string and Tuple
                        // parameters.
                        SaveAndApprove.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: new Tuple<string, object>("SaveAndApprove", Confirmation)));
                        SaveAndApprove.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

                        ToolbarItems.Add(SaveAndApprove);




                        // Pending has no command parameter and its own visibility flag,
                        // ShowPendingOptionButton.
                        var PendingOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Pending"
                        };
                        PendingOption.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsPendingCommand", source: NameEntry));
                        PendingOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowPendingOptionButton", source: NameEntry));

                        ToolbarItems.Add(PendingOption);


                        var ApproveOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Approve"
                        };
                        ApproveOption.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsApprovedCommand", source: NameEntry));
                        ApproveOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowOptionButton", source: NameEntry));
                        // Approve passes the Confirmation popup directly as its parameter, the
                        // same way the iOS icon does.
                        ApproveOption.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: Confirmation));

                        ToolbarItems.Add(ApproveOption);






                        // This Revise entry saves through SaveCommand with a ("Revise",
                        // Confirmation) tuple and is shown by ShowReviseButton.
                        var Revise = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Revise"
                        };
                        Revise.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
                        Revise.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: new Tuple<string, object>("Revise", Confirmation)));
                        Revise.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowReviseButton", source: NameEntry));

                        ToolbarItems.Add(Revise);



                        // A second entry also titled "Revise" calls OpenReviseCommand instead and
                        // is shown by ShowAfterApprovedButton, so the two Revise entries are told
                        // apart only by which flag is true.
                        var ReviseOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Revise"
                        };
                        ReviseOption.SetBinding(MenuItem.CommandProperty, new Binding("OpenReviseCommand", source: NameEntry));
                        ReviseOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));

                        ToolbarItems.Add(ReviseOption);



                        // Void, Create Sale Invoice and the Revise entry above all share
                        // ShowAfterApprovedButton, so they appear and disappear together.
                        var VoidOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Void"
                        };
                        VoidOption.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsVoidCommand", source: NameEntry));
                        VoidOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));

                        ToolbarItems.Add(VoidOption);


                        var ProdcitionOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Create Sale Invoice"
                        };
                        ProdcitionOption.SetBinding(MenuItem.CommandProperty, new Binding("CreateSaleInvoiceCommand", source: NameEntry));
                        ProdcitionOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));

                        ToolbarItems.Add(ProdcitionOption);




                        // Copy, Download PDF and Send share ShowCopyPrintButton, so they also
                        // toggle as one group.
                        var CopyOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Copy"
                        };
                        // The path is spelled "CopySaleDeleiveryCommand"; a binding path must
                        // match the view model's property name exactly or the command stays unset.
                        CopyOption.SetBinding(MenuItem.CommandProperty, new Binding("CopySaleDeleiveryCommand", source: NameEntry));
                        CopyOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));

                        ToolbarItems.Add(CopyOption);

                        var PrintOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Download PDF"
                        };
                        PrintOption.SetBinding(MenuItem.CommandProperty, new Binding("PDFCommand", source: NameEntry));
                        PrintOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));

                        ToolbarItems.Add(PrintOption);

                        var SendEmailOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Send"
                        };
                        SendEmailOption.SetBinding(MenuItem.CommandProperty, new Binding("SendCommand", source: NameEntry));
                        SendEmailOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));

                        ToolbarItems.Add(SendEmailOption);


                    }

                    break;
            }
        }

        /// <summary>
        /// Builds the delivery header above the lines: customer, series and number, date,
        /// warehouse, reference, master group, shipping address, comments, attachments and the
        /// button that adds a line, bound to the form's view model.
        /// </summary>
        private DataTemplate CreateHeaderTemplate()
        {
            // The lambda runs each time the list creates its header, so every run builds a new set
            // of controls; bindings without a source resolve against the header's binding context.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Padding = new Thickness(5) };

                // FindResource's result goes through an "as" cast, so a missing resource or one of
                // another type leaves Style null instead of throwing.
                var customer = new SfAutoComplete { Watermark = "Customer", DisplayMemberPath = "Name", Style = FindResource("SfAutoCompleteStyle") as Style };
                customer.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("CustomerList"));
                customer.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedCustomer", BindingMode.TwoWay));
                customer.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsCustomerEnabled"));
                // Two behaviors on one control: selecting an item fires CustomerChangeCommand and
                // changing the typed value fires CustomerValueCommand, so both can run for one
                // edit.
                customer.Behaviors.Add(CreateCommandBehavior("CustomerChangeCommand", "SelectionChanged"));
                customer.Behaviors.Add(CreateCommandBehavior("CustomerValueCommand", "ValueChanged"));
                layout.Children.Add(customer);
                // The error label is placed directly under its field and reads the "CustomerId"
                // entry of the delivery's validation errors.
                layout.Children.Add(CreateErrorLabel("CustomerId"));

                layout.Children.Add(CreateCaptionLabel("Series"));
                var series = new SfComboBox { Style = FindResource("SfComboBoxStyle") as Style };
                series.SetBinding(SfComboBox.DataSourceProperty, new Binding("SeriesList"));
                series.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedSeries", BindingMode.TwoWay));
                // Besides the selected item, the box's text is bound straight to
                // SaleDelivery.Series, so the text can show a series even when no list item
                // matches.
                series.SetBinding(SfComboBox.TextProperty, new Binding("SaleDelivery.Series"));
                series.Behaviors.Add(CreateCommandBehavior("SeriesChangeCommand", "SelectionChanged"));
                layout.Children.Add(series);

                var number = new Entry { Placeholder = "Auto Generated Number", Style = FindResource("EntryStyle") as Style };
                number.SetBinding(Entry.TextProperty, new Binding("SaleDelivery.Number", BindingMode.TwoWay));
                // Number, warehouse, comments and the add-line button all depend on the view
                // model's IsEnabled, so one flag locks the editable header.
                number.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(number);
                layout.Children.Add(CreateErrorLabel("Number"));

                layout.Children.Add(CreateCaptionLabel("Date"));
                var date = new DatePicker { FontSize = 12, TextColor = Color.Black };
                // The date binding is TwoWay through a converter resource, so the converter runs
                // both when the picker is filled and when the user's choice is written back.
                date.SetBinding(DatePicker.DateProperty, new Binding("SaleDelivery.Date", BindingMode.TwoWay, FindResource("UtcToLocalDateTimeConverter") as IValueConverter));
                layout.Children.Add(date);

                var warehouseCaption = CreateCaptionLabel("Warehouse");
                // The caption and the combo box both bind ShowWarehouse, so hiding the warehouse
                // hides its label too; the error label below does not use this flag.
                warehouseCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowWarehouse"));
                layout.Children.Add(warehouseCaption);
                var warehouse = new SfComboBox { DisplayMemberPath = "Name", Style = FindResource("SfComboBoxStyle") as Style };
                warehouse.SetBinding(SfComboBox.DataSourceProperty, new Binding("WarehouseList"));
                warehouse.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedWarehouse", BindingMode.TwoWay));
                warehouse.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                warehouse.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowWarehouse"));
                warehouse.Behaviors.Add(CreateCommandBehavior("WarehouseChangeCommand", "SelectionChanged"));
                layout.Children.Add(warehouse);
                layout.Children.Add(CreateErrorLabel("WarehouseId"));

                var reference = new Entry { Placeholder = "Reference", Style = FindResource("EntryStyle") as Style };
                reference.SetBinding(Entry.TextProperty, new Binding("SaleDelivery.Reference", BindingMode.TwoWay));
                layout.Children.Add(reference);

                // The master-group caption text comes from the view model, not a constant, and the
                // caption shows only while MasterGroupEnable is true.
                var masterGroupCaption = new Label { FontSize = 12, TextColor = Color.Green };
                masterGroupCaption.SetBinding(Label.TextProperty, new Binding("MasterGroupCaption"));
                masterGroupCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
                layout.Children.Add(masterGroupCaption);
                var masterGroup = new SfComboBox { DisplayMemberPath = "Name", Style = FindResource("SfComboBoxStyle") as Style };
                masterGroup.SetBinding(SfComboBox.DataSourceProperty, new Binding("MasterGroupsList"));
                masterGroup.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedMasterGroup", BindingMode.TwoWay));
                masterGroup.SetBinding(VisualElement.IsEnabledProperty, new Binding("MasterGroupEnable"));
                // MasterGroupEnable drives both IsEnabled and IsVisible, so the box is never shown
                // in a disabled state.
                masterGroup.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
                layout.Children.Add(masterGroup);
                // This error label does not use CreateErrorLabel: its text and visibility come
                // from MasterGroupValidateLabel and MasterGroupValidateToggle, not from
                // ValidationErrors.
                var masterGroupError = new Label { FontSize = 12, TextColor = Color.Red };
                masterGroupError.SetBinding(Label.TextProperty, new Binding("MasterGroupValidateLabel"));
                masterGroupError.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupValidateToggle"));
                layout.Children.Add(masterGroupError);

                var shippingAddress = new Entry { Placeholder = "Shipping Address", Style = FindResource("EntryStyle") as Style };
                shippingAddress.SetBinding(Entry.TextProperty, new Binding("SaleDelivery.ShippingAddress", BindingMode.TwoWay));
                layout.Children.Add(shippingAddress);

                var comments = new Editor { Placeholder = "Comments", HeightRequest = 60, Style = FindResource("Editor") as Style };
                comments.SetBinding(Editor.TextProperty, new Binding("SaleDelivery.Comments", BindingMode.TwoWay));
                comments.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(comments);
                layout.Children.Add(CreateErrorLabel("Comments"));

                var attach = new SfButton { Text = "Upload Attachment", Style = FindResource("SfButton") as Style };
                // The button's command is bound to TakeAttachment; the list below reflects
                // SaleDelivery.Attachments, so what it shows depends on that collection raising
                // change events.
                attach.SetBinding(SfButton.CommandProperty, new Binding("TakeAttachment"));
                layout.Children.Add(attach);
                var attachments = new StackLayout();
                // BindableLayout creates one row from the item template for each item in
                // SaleDelivery.Attachments.
                attachments.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("SaleDelivery.Attachments"));
                BindableLayout.SetItemTemplate(attachments, new DataTemplate(() =>
                {
                    var row = new StackLayout { Orientation = StackOrientation.Horizontal };
                    var name = new Label { FontSize = 14, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
                    name.SetBinding(Label.TextProperty, new Binding("Name"));
                    row.Children.Add(name);
                    var options = new Button { Text = "..." };
                    // Each row's binding context is an attachment, so the command is reached
                    // through listView's BindingContext, while "." below passes the attachment
                    // itself as the parameter.
                    options.SetBinding(Button.CommandProperty, new Binding("BindingContext.AttachmentOptions", source: listView));
                    options.SetBinding(Button.CommandParameterProperty, new Binding("."));
                    row.Children.Add(options);
                    return row;
                }));
                layout.Children.Add(attachments);

                // Its visibility is tied to IsEnabled, so when the form is locked the button is
                // hidden, not greyed out.
                var addDetail = new SfButton { Text = "Add Product Detail", Style = FindResource("SfDetailButton") as Style };
                addDetail.SetBinding(SfButton.CommandProperty, new Binding("SaleDeliveryDetailCommand"));
                // The border color is a view-model property, which lets the view model change the
                // button's look, for example to flag a state, without touching this code.
                addDetail.SetBinding(SfButton.BorderColorProperty, new Binding("SaleDeliveryDetailButtonBorderColor"));
                addDetail.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled"));
                layout.Children.Add(addDetail);
                return layout;
            });
        }

        /// <summary>
        /// Wraps an event-to-command binding: eventName picks which event of the host control
        /// fires, and commandPath is bound relative to the behavior's own binding context.
        /// </summary>
        private EventToCommandBehavior CreateCommandBehavior(string commandPath, string eventName)
        {
            var behavior = new EventToCommandBehavior { EventName = eventName };
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            return behavior;
        }

        /// <summary>
        /// Gives every field caption the same small green style; the master-group caption copies
        /// this style by hand because its text is bound.
        /// </summary>
        private Label CreateCaptionLabel(string text)
        {
            return new Label { FontSize = 12, Text = text, TextColor = Color.Green };
        }

        /// <summary>
        /// Builds an indexer path into the delivery's validation errors; for example, "Number"
        /// gives "SaleDelivery.ValidationErrors[Number]".
        /// </summary>
        private Label CreateErrorLabel(string propertyName)
        {
            var errorPath = "SaleDelivery.ValidationErrors[" + propertyName + "]";
            var label = new Label { FontSize = 12, TextColor = Color.Red };
            // Visibility and text read the same error entry through two different converter
            // resources, so the label shows only when ValidPropertyConverter makes that entry
            // true; an "as" cast that finds no converter leaves the raw value.
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(errorPath, converter: FindResource("ValidPropertyConverter") as IValueConverter));
            // The text is converted by FirstValidationErrorConverter, so this one label shows one
            // message built from the entry rather than the whole entry.
            label.SetBinding(Label.TextProperty, new Binding(errorPath, converter: FindResource("FirstValidationErrorConverter") as IValueConverter));
            return label;
        }
    }

    
}
