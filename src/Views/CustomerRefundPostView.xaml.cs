/*
 * Builds the page's toolbar and, through helper builders, the controls for its header and a delete
 * action template, wiring them to data by binding paths instead of event handlers. The constructor
 * chooses toolbar items by platform. On iOS it adds one icon item. On Android it adds a set of
 * overflow-menu items, each bound to a command and a visibility flag. The header and combo-box
 * builders bind by path to whatever binding context their views inherit, and the behavior helper
 * turns control events into commands found on that context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using LorroTix.Behaviors;
using LorroTix.Controls;
using LorroTix.Enumerations;
using Application = Xamarin.Forms.Application;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerRefundPostView : ContentPage
    {
        /// <summary>
        /// Every toolbar binding in the constructor uses this as its Source, so the command and
        /// visibility paths are looked up on this object rather than on the page's binding context.
        /// </summary>
        public object NameEntry { get; }
        public CustomerRefundPostView()
        {
            // Runs first so the XAML content exists before the toolbar is touched; the items added
            // below are appended after any toolbar items the XAML declares.
            InitializeComponent();

            // The switch has no default branch, so on platforms other than iOS and Android (UWP,
            // for example) the constructor adds no toolbar items.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // iOS gets a single icon-only item in the primary area, and its one action is
                    // the DisplayActionSheetCommand found on NameEntry.
                    var saveMoreOptonBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        IconImageSource = "toolbar.png"
                    };
                    saveMoreOptonBtn.SetBinding(ToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                    // Visibility is set to a fixed true rather than bound, so unlike the Android
                    // items this one never hides on a flag.
                    saveMoreOptonBtn.IsVisible = true;
                    this.ToolbarItems.Add(saveMoreOptonBtn);
                    break;
                case Device.Android:
                    // Secondary order places the Android items in the overflow menu, where they
                    // appear in the order they are added here.
                    var saveAndCloseBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Save And Close"
                    };
                    // A binding with a Source and no Path yields the source itself, so the
                    // parameter is the string "SaveAndClose". The four save items share
                    // SaveCommand and differ only in this string, so SaveCommand must tell them
                    // apart by the enum name it receives.
                    saveAndCloseBtn.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = SaveType.SaveAndClose.ToString() });
                    saveAndCloseBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    // All four save variants show and hide together, driven by the single
                    // ShowSaveButton flag.
                    saveAndCloseBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    this.ToolbarItems.Add(saveAndCloseBtn);

                    var saveAndNewBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Save And New"
                    };
                    saveAndNewBtn.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = SaveType.SaveAndNew.ToString() });
                    saveAndNewBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    saveAndNewBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    this.ToolbarItems.Add(saveAndNewBtn);

                    var saveAndContinueEditBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Save And Continue Edit"
                    };
                    saveAndContinueEditBtn.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = SaveType.SaveAndContinue.ToString() });
                    saveAndContinueEditBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    saveAndContinueEditBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    this.ToolbarItems.Add(saveAndContinueEditBtn);

                    var saveAndApproveBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Save And Approve"
                    };
                    saveAndApproveBtn.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = SaveType.SaveAndApprove.ToString() });
                    saveAndApproveBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    saveAndApproveBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    this.ToolbarItems.Add(saveAndApproveBtn);

                    var pendingBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Pending"
                    };
                    // No CommandParameter is bound here, unlike the save items, so
                    // MarkAsPendingCommand receives none.
                    pendingBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsPendingCommand" });
                    pendingBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowPendingOptionButton" });
                    this.ToolbarItems.Add(pendingBtn);

                    var ApproveBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Approve"
                    };
                    ApproveBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsApprovedCommand" });
                    // Approve follows ShowOptionButton, a different flag from the
                    // ShowPendingOptionButton that controls Pending just above.
                    ApproveBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowOptionButton" });
                    this.ToolbarItems.Add(ApproveBtn);

                    var reviseBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Revise"
                    };
                    // This "Revise" goes through SaveCommand with the parameter "Revise" under
                    // ShowReviseButton. The next item has the same text but calls
                    // OpenReviseCommand under ShowAfterApprovedButton, so which Revise the user
                    // sees depends on which flag is true.
                    reviseBtn.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = SaveType.Revise.ToString() });
                    reviseBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    reviseBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowReviseButton" });
                    this.ToolbarItems.Add(reviseBtn);

                    var reviseAfterApprovedBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Revise"
                    };
                    reviseAfterApprovedBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "OpenReviseCommand" });
                    reviseAfterApprovedBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
                    this.ToolbarItems.Add(reviseAfterApprovedBtn);

                    var voidBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Void"
                    };
                    voidBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsVoidCommand" });
                    // Void shares ShowAfterApprovedButton with the second Revise item, so the two
                    // always appear and disappear together.
                    voidBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
                    this.ToolbarItems.Add(voidBtn);

                    var pdfBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Download PDF"
                    };
                    pdfBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                    pdfBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    this.ToolbarItems.Add(pdfBtn);
                    
                    var sendBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Send"
                    };
                    sendBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                    // Send and Download PDF both follow ShowCopyPrintButton, so they are shown as
                    // a pair.
                    sendBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    this.ToolbarItems.Add(sendBtn);
                    break;
            }
        }

		/// <summary>
		/// The refund head: the customer (the list follows what is typed), the exchange rate, the
		/// date, series and group, and the button that opens a new line
		/// (CustomerRefundDetailCommand with no item).
		/// </summary>
		private View LoadHeaderTemplate()
		{
			var layout = new StackLayout { Padding = new Thickness(5) };

			var customer = new SfAutoComplete
			{
				DisplayMemberPath = "Name",
				Style = (Style)Application.Current.Resources["SfAutoCompleteStyle"],
				Watermark = "Customer"
			};
			// The bindings in this method name only a path, with no Source, so they resolve
			// against the binding context the returned layout inherits from wherever it is placed.
			customer.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("CustomerList"));
			customer.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedCustomer", BindingMode.TwoWay));
			// The customer box is enabled by its own IsCustomerEnabled flag, while the date and
			// combo boxes follow IsEnabled, so the customer can be locked while the rest stays
			// editable.
			customer.SetBinding(IsEnabledProperty, new Binding("IsCustomerEnabled"));
			// Two behaviors split the events: picking an item runs CustomerChangeCommand, and
			// changing the typed value runs CustomerValueCommand.
			customer.Behaviors.Add(CreateCommandBehavior("SelectionChanged", "CustomerChangeCommand"));
			customer.Behaviors.Add(CreateCommandBehavior("ValueChanged", "CustomerValueCommand"));
			layout.Children.Add(customer);

			var exchangeRate = new Label { Style = (Style)Application.Current.Resources["LableFont"] };
			// The text comes from a message on the CustomerRefund object itself, and the label is
			// shown only while ShowExchangeRate is true.
			exchangeRate.SetBinding(Label.TextProperty, new Binding("CustomerRefund.ExchangeRateMessage"));
			exchangeRate.SetBinding(IsVisibleProperty, new Binding("ShowExchangeRate"));
			layout.Children.Add(exchangeRate);

			var datePicker = new Xamarin.Forms.DatePicker();
			// The two-way binding writes a picked date straight back into CustomerRefund.Date.
			datePicker.SetBinding(Xamarin.Forms.DatePicker.DateProperty, new Binding("CustomerRefund.Date", BindingMode.TwoWay));
			datePicker.SetBinding(IsEnabledProperty, new Binding("IsEnabled"));
			layout.Children.Add(new SfTextInputLayout { Hint = "Date", InputView = datePicker, Style = (Style)Application.Current.Resources["sftextInputLayoutStyle"] });

			// Series is given no display member, unlike Master Group, which shows each item's
			// Name.
			layout.Children.Add(CreateComboBox("Series", "SeriesList", null, "SelectedSeries", "SeriesChangeCommand"));
			layout.Children.Add(CreateComboBox("Master Group", "MasterGroupsList", "Name", "SelectedMasterGroup", "MasterGroupChangeCommand"));

			// The out argument is how the attachmentListView field gets its value, so that field
			// stays unset until this method has run.
			layout.Children.Add(AttachmentSection.Create("CustomerRefund.Attachments", CreateAttachmentItemTemplate(), out attachmentListView));

			var addDetail = new Button { Text = "Add Refund Line" };
			addDetail.SetBinding(Button.CommandProperty, new Binding("CustomerRefundDetailCommand"));
			layout.Children.Add(addDetail);
			return layout;
		}

		/// <summary>The attachments' list of the head, set when the head is built.</summary>
		private SfListView attachmentListView;

		/// <summary>
		/// Wraps a bound SfComboBox in an SfTextInputLayout that shows the hint. The arguments are
		/// binding paths for the item list, the two-way selected item and the command run on
		/// SelectionChanged. Every combo built here is enabled by the same IsEnabled flag. The
		/// caller adds the returned wrapper, not the combo itself.
		/// </summary>
		private static SfTextInputLayout CreateComboBox(string hint, string listPath, string displayMemberPath, string selectedPath, string changeCommandPath)
		{
			var comboBox = new SfComboBox { DisplayMemberPath = displayMemberPath, Style = (Style)Application.Current.Resources["SfComboBoxStyle"] };
			comboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding(listPath));
			comboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding(selectedPath, BindingMode.TwoWay));
			comboBox.SetBinding(IsEnabledProperty, new Binding("IsEnabled"));
			comboBox.Behaviors.Add(CreateCommandBehavior("SelectionChanged", changeCommandPath));
			return new SfTextInputLayout { Hint = hint, InputView = comboBox, Style = (Style)Application.Current.Resources["sftextInputLayoutStyle"] };
		}

		/// <summary>
		/// The event name is stored as a fixed value with SetValue, and only the command is bound
		/// by path. For example, ("ValueChanged", "CustomerValueCommand") makes each ValueChanged
		/// event run the command found at that path.
		/// </summary>
		private static EventToCommandBehavior CreateCommandBehavior(string eventName, string commandPath)
		{
			var behavior = new EventToCommandBehavior();
			behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
			behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
			return behavior;
		}

        private DataTemplate CreateDeleteTemplate()
        {
            // The factory lambda runs each time the template is instantiated, so every row gets
            // its own image, tap recognizer and grids.
            return new DataTemplate(() =>
            {
                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28d,
                    WidthRequest = 28d,
                    Source = ImageSource.FromFile("Delete.png")
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                var imageGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                imageGrid.Children.Add(deleteImage);

                var deleteTap = new TapGestureRecognizer();
                // The command is read from listView's binding context, not from the row's item, so
                // every row's tap reaches one shared DeleteCommand.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

                // The tap is attached to this padded, filled grid rather than to the 28 by 28
                // image, so the whole colored area responds to a tap.
                var deleteGrid = new Grid
                {
                    Padding = new Thickness(10d, 10d, 10d, 10d),
                    BackgroundColor = Color.FromHex("#DC595F"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                deleteGrid.GestureRecognizers.Add(deleteTap);
                deleteGrid.Children.Add(imageGrid);

                // The shadow is enabled only on Android and UWP; on iOS and other platforms the
                // frame is drawn without one.
                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1d),
                    Padding = new Thickness(1d),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    BorderColor = Color.White,
                    Content = deleteGrid
                };
                // This path has no source, so IsEnabled is read from the binding context the
                // template instance receives, and the frame follows it one way only.
                frame.SetBinding(IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));

                // The outer grid adds a margin and padding around the frame and is the root view
                // the template returns.
                var container = new Grid
                {
                    Margin = new Thickness(1d),
                    Padding = new Thickness(2d)
                };
                container.Children.Add(frame);
                return container;
            });
        }
    }
}
