/*
 * Builds the vendor refund form page in code. The constructor sets up the toolbar, and private
 * helpers build the header controls and a swipe template for refund lines. Toolbar commands,
 * visibility flags and parameters are bound by name, so the view model decides what each item does
 * and when it shows. Header controls bind by path against their binding context. Each picker
 * raises a change command through an event-to-command behavior made by one shared helper. The
 * swipe template reaches commands through the list view's BindingContext, because inside an item
 * template the binding context is the row item.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using LorroTix.Controls;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using LorroTix.Behaviors;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class VendorRefundFormView : ContentPage
    {
        /// <summary>
        /// Object named as the source of every toolbar binding in the constructor.
        /// </summary>
        public object NameEntry { get; }

        public VendorRefundFormView() : base()
        {   
            // Runs first so the XAML-defined content is loaded before toolbar items are added to
            // the page.
            InitializeComponent();

            // All twelve items are built on every platform, but only those added in the platform
            // switch at the end appear.
            var composeToolbarItem = new BindableToolbarItem();
            var saveAndCloseToolbarItem = new BindableToolbarItem();
            var saveAndNewToolbarItem = new BindableToolbarItem();
            var saveAndContinueToolbarItem = new BindableToolbarItem();
            var saveAndApproveToolbarItem = new BindableToolbarItem();
            var pendingToolbarItem = new BindableToolbarItem();
            var approveToolbarItem = new BindableToolbarItem();
            var reviseToolbarItem = new BindableToolbarItem();
            var afterApprovedReviseToolbarItem = new BindableToolbarItem();
            var afterApprovedVoidToolbarItem = new BindableToolbarItem();
            var pDFToolbarItem = new BindableToolbarItem();
            var sendToolbarItem = new BindableToolbarItem();

            // A single primary icon that opens an action sheet through DisplayActionSheetCommand.
            // It is the only toolbar item added on iOS.
            composeToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("DisplayActionSheetCommand", source: NameEntry));
            composeToolbarItem.IsVisible = true;
            composeToolbarItem.IconImageSource = "toolbar.png";
            composeToolbarItem.Order = ToolbarItemOrder.Primary;
            saveAndCloseToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
            // A Binding with a string Source and no path yields that string, so the one
            // SaveCommand learns which mode was picked. Five items share SaveCommand this way,
            // with "SaveAndClose", "SaveAndNew", "SaveAndContinue", "SaveAndApprove" and "Revise".
            saveAndCloseToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndClose" });
            // The four save variants share ShowSaveButton, so they appear and hide together.
            saveAndCloseToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));
            saveAndCloseToolbarItem.Order = ToolbarItemOrder.Secondary;
            saveAndCloseToolbarItem.Text = "Save And Close";
            saveAndNewToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
            saveAndNewToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndNew" });
            saveAndNewToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));
            saveAndNewToolbarItem.Order = ToolbarItemOrder.Secondary;
            saveAndNewToolbarItem.Text = "Save And New";
            saveAndContinueToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
            saveAndContinueToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndContinue" });
            saveAndContinueToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));
            saveAndContinueToolbarItem.Order = ToolbarItemOrder.Secondary;
            saveAndContinueToolbarItem.Text = "Save And Continue Edit";
            saveAndApproveToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
            saveAndApproveToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndApprove" });
            saveAndApproveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));
            saveAndApproveToolbarItem.Order = ToolbarItemOrder.Secondary;
            saveAndApproveToolbarItem.Text = "Save And Approve";
            // Pending and Approve each have their own command and their own visibility flag
            // (ShowPendingOptionButton and ShowOptionButton), and pass no parameter.
            pendingToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("MarkAsPendingCommand", source: NameEntry));
            pendingToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowPendingOptionButton", source: NameEntry));
            pendingToolbarItem.Order = ToolbarItemOrder.Secondary;
            pendingToolbarItem.Text = "Pending";
            approveToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("MarkAsApprovedCommand", source: NameEntry));
            approveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowOptionButton", source: NameEntry));              
            approveToolbarItem.Order = ToolbarItemOrder.Secondary;
            approveToolbarItem.Text = "Approve";
            // This Revise goes through SaveCommand with "Revise" under ShowReviseButton. The
            // second Revise below calls OpenReviseCommand instead and shows with Void under
            // ShowAfterApprovedButton.
            reviseToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
            reviseToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "Revise" });
            reviseToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowReviseButton", source: NameEntry));
            reviseToolbarItem.Order = ToolbarItemOrder.Secondary;
            reviseToolbarItem.Text = "Revise";
            afterApprovedReviseToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("OpenReviseCommand", source: NameEntry));
            afterApprovedReviseToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));
            afterApprovedReviseToolbarItem.Order = ToolbarItemOrder.Secondary;
            afterApprovedReviseToolbarItem.Text = "Revise";
            afterApprovedVoidToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("MarkAsVoidCommand", source: NameEntry));
            afterApprovedVoidToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));
            afterApprovedVoidToolbarItem.Order = ToolbarItemOrder.Secondary;
            afterApprovedVoidToolbarItem.Text = "Void";
            // Download PDF and Send share ShowCopyPrintButton, so they show and hide as a pair.
            pDFToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("PDFCommand", source: NameEntry));
            pDFToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));
            pDFToolbarItem.Order = ToolbarItemOrder.Secondary;
            pDFToolbarItem.Text = "Download PDF";
            sendToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding("SendCommand", source: NameEntry));
            sendToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));
            sendToolbarItem.Order = ToolbarItemOrder.Secondary;
            sendToolbarItem.Text = "Send";
            // Only iOS and Android have cases. iOS gets the compose icon alone, Android gets the
            // eleven secondary items in this menu order, and any other platform, UWP included,
            // gets no toolbar items.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    ToolbarItems.Add(composeToolbarItem);
                    break;
                case Device.Android:
                    ToolbarItems.Add(saveAndCloseToolbarItem);
                    ToolbarItems.Add(saveAndNewToolbarItem);
                    ToolbarItems.Add(saveAndContinueToolbarItem);
                    ToolbarItems.Add(saveAndApproveToolbarItem);
                    ToolbarItems.Add(pendingToolbarItem);
                    ToolbarItems.Add(approveToolbarItem);
                    ToolbarItems.Add(reviseToolbarItem);
                    ToolbarItems.Add(afterApprovedReviseToolbarItem);
                    ToolbarItems.Add(afterApprovedVoidToolbarItem);
                    ToolbarItems.Add(pDFToolbarItem);
                    ToolbarItems.Add(sendToolbarItem);
                    break;
            }
        }

        /// <summary>
        /// The refund head: the vendor, the exchange rate, the date, series and group, and the
        /// button that opens a new line (VendorRefundDetailCommand with no item).
        /// </summary>
        private View LoadHeaderTemplate()
        {
            var layout = new StackLayout { Padding = new Thickness(5) };

            // Lists VendorList by each item's Name. The two-way SelectedVendor binding writes the
            // pick back. It is enabled by IsVendorEnabled, not the IsEnabled flag the other head
            // inputs share.
            var vendor = new SfAutoComplete
            {
                DisplayMemberPath = "Name",
                Style = (Style)FindStaticResource("SfAutoCompleteStyle"),
                Watermark = "Vendor"
            };
            vendor.SetBinding(SfAutoComplete.DataSourceProperty, "VendorList");
            vendor.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedVendor", BindingMode.TwoWay);
            vendor.SetBinding(IsEnabledProperty, "IsVendorEnabled");
            // Each vendor pick raises VendorChangeCommand.
            vendor.Behaviors.Add(CreateCommandBehavior("SelectionChanged", "VendorChangeCommand"));
            layout.Children.Add(vendor);

            // Shows the refund's exchange-rate message, only while ShowExchangeRate is true.
            var exchangeRate = new Label { Style = (Style)FindStaticResource("LableFont") };
            exchangeRate.SetBinding(Label.TextProperty, "VendorRefund.ExchangeRateMessage");
            exchangeRate.SetBinding(IsVisibleProperty, "ShowExchangeRate");
            layout.Children.Add(exchangeRate);

            var datePicker = new DatePicker();
            // Two-way, so the picked date is written to VendorRefund.Date.
            datePicker.SetBinding(DatePicker.DateProperty, "VendorRefund.Date", BindingMode.TwoWay);
            datePicker.SetBinding(IsEnabledProperty, "IsEnabled");
            layout.Children.Add(new SfTextInputLayout { Hint = "Date", InputView = datePicker, Style = (Style)FindStaticResource("sftextInputLayoutStyle") });

            // Series passes no display member path, so series items are shown as they are. Master
            // Group shows each group's Name.
            layout.Children.Add(CreateComboBox("Series", "SeriesList", null, "SelectedSeries", "SeriesChangeCommand"));
            layout.Children.Add(CreateComboBox("Master Group", "MasterGroupsList", "Name", "SelectedMasterGroup", "MasterGroupChangeCommand"));

            // The out parameter is what assigns attachmentListView, so that field stays unset
            // until this method has run.
            layout.Children.Add(AttachmentSection.Create("VendorRefund.Attachments", CreateAttachmentItemTemplate(), out attachmentListView));

            var addDetail = new Button { Text = "Add Refund Line" };
            // No parameter is bound, so VendorRefundDetailCommand gets none here. The swipe
            // template passes the row item to the same command.
            addDetail.SetBinding(Button.CommandProperty, "VendorRefundDetailCommand");
            layout.Children.Add(addDetail);
            return layout;
        }

        /// <summary>The attachments' list of the head, set when the head is built.</summary>
        private SfListView attachmentListView;

        /// <summary>
        /// Wraps an SfComboBox in a hinted SfTextInputLayout. It binds the data source, a two-way
        /// selection, the shared IsEnabled flag and a SelectionChanged behavior. For example,
        /// ("Series", "SeriesList", null, "SelectedSeries", "SeriesChangeCommand") gives a "Series"
        /// field listing SeriesList that writes SelectedSeries and fires SeriesChangeCommand.
        /// </summary>
        private SfTextInputLayout CreateComboBox(string hint, string listPath, string displayMemberPath, string selectedPath, string changeCommandPath)
        {
            var comboBox = new SfComboBox { DisplayMemberPath = displayMemberPath, Style = (Style)FindStaticResource("SfComboBoxStyle") };
            comboBox.SetBinding(SfComboBox.DataSourceProperty, listPath);
            comboBox.SetBinding(SfComboBox.SelectedItemProperty, selectedPath, BindingMode.TwoWay);
            comboBox.SetBinding(IsEnabledProperty, "IsEnabled");
            comboBox.Behaviors.Add(CreateCommandBehavior("SelectionChanged", changeCommandPath));
            return new SfTextInputLayout { Hint = hint, InputView = comboBox, Style = (Style)FindStaticResource("sftextInputLayoutStyle") };
        }

        /// <summary>
        /// Static because it uses no page state. The event name is set as a fixed value, and the
        /// command is a binding by path, resolved against whatever binding context the behavior
        /// receives.
        /// </summary>
        private static EventToCommandBehavior CreateCommandBehavior(string eventName, string commandPath)
        {
            var behavior = new EventToCommandBehavior();
            behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
            return behavior;
        }

        private DataTemplate CreateSwipeTemplate(Syncfusion.ListView.XForms.SfListView listView)
        {
            // The factory runs for each row the list view realizes, so every row gets its own
            // grid, frame and tap recognizers.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };

                // Shadow is on only for Android and UWP. On every other platform the frame is
                // flat.
                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White
                };
                // Two-way binding to the row item's IsEnabled, so the frame's enabled state and
                // the item's flag follow each other.
                frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

                // Red backdrop filling the frame. It carries both tap recognizers and the delete
                // icon.
                var content = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                var detailTap = new TapGestureRecognizer();
                // The command path goes through the list view's BindingContext because the
                // template's own context is the row item. Binding(".") passes that row item, so
                // the detail command opens this line.
                detailTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.VendorRefundDetailCommand", source: listView));
                detailTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                content.GestureRecognizers.Add(detailTap);

                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // Here "." is read on the list view itself, so DeleteCommand receives the
                // SfListView rather than the row item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
                content.GestureRecognizers.Add(deleteTap);

                // Has no row or column definitions, so it holds one cell, centred in the backdrop.
                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    WidthRequest = 28,
                    Source = "Delete.png"
                };
                // Row 0 and column 0 are the icon grid's only cell.
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                iconGrid.Children.Add(deleteImage);
                content.Children.Add(iconGrid);
                frame.Content = content;
                grid.Children.Add(frame);

                // The outer grid is the template's root view for each row.
                return grid;
            });
        }
    }
}
