/*
 * Builds the purchase invoice form's toolbar in code and supplies factories for the invoice header
 * and the line-item cells. The constructor picks toolbar items by platform. iOS gets a single icon
 * item bound to DisplayActionSheetCommand. Android gets fifteen overflow items, each bound to a
 * command and a visibility flag read from NameEntry. Other platforms get none. The template
 * factories build nested layouts whose bindings have no Source, so they resolve against the
 * header's or each cell's binding context. Styles and converters come from FindResource by key,
 * and header field errors are read from the invoice's ValidationErrors indexer through
 * CreateErrorLabel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;
using LorroTix.ViewModels;
using LorroTix.Models;
using System;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Essentials;
using LorroTix.Controls;
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Buttons;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseInvoiceFormView : ContentPage
    {
        /// <summary>
        /// Every toolbar binding in the constructor uses this object as its explicit Source, so
        /// command and visibility paths are looked up on it rather than on the page's
        /// BindingContext.
        /// </summary>
        public object NameEntry { get; }


        /// <summary>
        /// Creates the toolbar for the running platform; each item's command and visibility follow
        /// its bindings from then on, so no later code in this class adds or removes items.
        /// </summary>
        public PurchaseInvoiceFormView()
        {
            // Must run first so that elements declared in XAML, such as Confirmation, exist before
            // they are used as binding sources below.
            InitializeComponent();
            var menuItem = new BindableToolbarItem();
            var saveAndCloseMenuItem = new BindableToolbarItem();
            var saveAndNewMenuItem = new BindableToolbarItem();
            var saveAndContinueMenuItem = new BindableToolbarItem();
            var saveAndApproveMenuItem = new BindableToolbarItem();
            var pendingMenuItem = new BindableToolbarItem();
            var approveMenuItem = new BindableToolbarItem();
            var reviseMenuItem = new BindableToolbarItem();
            var afterApprovedReviseMenuItem = new BindableToolbarItem();
            var voidMenuItem = new BindableToolbarItem();
            var createPurchaseReturnMenuItem = new BindableToolbarItem();
            var copyPurchaseInvoiceMenuItem = new BindableToolbarItem();
            var downloadPDFMenuItem = new BindableToolbarItem();
            var sendMenuItem = new BindableToolbarItem();
            var paymentReminderMenuItem = new BindableToolbarItem();
            

            // The toolbar layout depends only on Device.RuntimePlatform, checked once at
            // construction; the default branch adds nothing, so platforms other than iOS and
            // Android show no toolbar items from this page.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // iOS gets one item whose command is DisplayActionSheetCommand on NameEntry,
                    // instead of the separate Android menu entries.
                    menuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "DisplayActionSheetCommand",
                    });
                    // The binding has a Source but no Path, so the command parameter is the
                    // Confirmation element itself, not a property of it.
                    menuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = Confirmation
                    });

                    // The visibility is set directly here rather than bound, so on iOS the icon
                    // stays visible whatever the form's state.
                    menuItem.IsVisible = true;
                    menuItem.IconImageSource = "toolbar.png";
                    // Primary order with an icon places the item in the navigation bar itself
                    // rather than in an overflow menu.
                    menuItem.Order = ToolbarItemOrder.Primary;
                    ToolbarItems.Add(menuItem);
                    break;

                case Device.Android:
                    // On Android, each item follows the same steps: bind Command to a path on
                    // NameEntry, bind IsVisible to a flag, mark it Secondary, set its text and add
                    // it. The order of the Add calls is the order of the entries in the overflow
                    // menu.
                    saveAndCloseMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "SaveCommand",
                    });

                    // All four save variants bind IsVisible to ShowSaveButton, so they appear and
                    // disappear together as one group.
                    saveAndCloseMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowSaveButton",
                    });

                    // Secondary order puts the item in the overflow menu, where the text is shown
                    // because no icon is set.
                    saveAndCloseMenuItem.Order = ToolbarItemOrder.Secondary;
                    saveAndCloseMenuItem.Text = "Save And Close";
                    ToolbarItems.Add(saveAndCloseMenuItem);

                    saveAndNewMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "SaveAndNewCommand",
                    });

                    saveAndNewMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowSaveButton",
                    });

                    saveAndNewMenuItem.Order = ToolbarItemOrder.Secondary;
                    saveAndNewMenuItem.Text = "Save And New";
                    ToolbarItems.Add(saveAndNewMenuItem);

                    // Same pattern as the two save items above; only the command path and the text
                    // differ.
                    saveAndContinueMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "SaveAndContinueCommand",
                    });
                    
                    saveAndContinueMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowSaveButton",
                    });

                    saveAndContinueMenuItem.Order = ToolbarItemOrder.Secondary;
                    saveAndContinueMenuItem.Text = "Save And Continue Edit";
                    ToolbarItems.Add(saveAndContinueMenuItem);

                    // Save And Approve is the only save variant that also receives Confirmation as
                    // its command parameter, the same parameter given to Approve and Revise.
                    saveAndApproveMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "SaveAndApproveCommand",
                    });

                    saveAndApproveMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowSaveButton",
                    });

                    saveAndApproveMenuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = Confirmation
                    });

                    saveAndApproveMenuItem.Order = ToolbarItemOrder.Secondary;
                    saveAndApproveMenuItem.Text = "Save And Approve";
                    ToolbarItems.Add(saveAndApproveMenuItem);

                    // The Pending entry has its own flag, ShowPendingOptionButton, so it can be
                    // shown apart from the save group.
                    pendingMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "MarkAsPendingCommand",
                    });

                    pendingMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowPendingOptionButton",
                    });

                    pendingMenuItem.Order = ToolbarItemOrder.Secondary;
                    pendingMenuItem.Text = "Pending";
                    ToolbarItems.Add(pendingMenuItem);

                    // Approve is shown by ShowOptionButton and passes the Confirmation element as
                    // its parameter, like the iOS item.
                    approveMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "MarkAsApprovedCommand",
                    });

                    approveMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowOptionButton",
                    });

                    approveMenuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = Confirmation
                    });

                    approveMenuItem.Order = ToolbarItemOrder.Secondary;
                    approveMenuItem.Text = "Approve";
                    ToolbarItems.Add(approveMenuItem);

                    // This first Revise entry runs ReviseCommand and is shown by ShowReviseButton.
                    reviseMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ReviseCommand",
                    });

                    reviseMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowReviseButton",
                    });

                    reviseMenuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = Confirmation
                    });

                    reviseMenuItem.Order = ToolbarItemOrder.Secondary;
                    reviseMenuItem.Text = "Revise";
                    ToolbarItems.Add(reviseMenuItem);

                    // This second entry also reads "Revise", but it runs OpenReviseCommand and is
                    // shown by ShowAfterApprovedButton. Which of the two Revise entries the user
                    // sees depends on which flag the source sets.
                    afterApprovedReviseMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "OpenReviseCommand",
                    });

                    afterApprovedReviseMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowAfterApprovedButton",
                    });

                    afterApprovedReviseMenuItem.Order = ToolbarItemOrder.Secondary;
                    afterApprovedReviseMenuItem.Text = "Revise";
                    ToolbarItems.Add(afterApprovedReviseMenuItem);

                    voidMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "MarkAsVoidCommand",
                    });

                    // Void, Mark As Sent, Create Purchase Return and the second Revise all bind to
                    // ShowAfterApprovedButton, so these four entries toggle as one group.
                    voidMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowAfterApprovedButton",
                    });

                    voidMenuItem.Order = ToolbarItemOrder.Secondary;
                    voidMenuItem.Text = "Void";
                    ToolbarItems.Add(voidMenuItem);

                    // Uses the Binding(path, source:) constructor and an object initializer; the
                    // result matches the longer form used for the other items.
                    var sentMenuItem = new BindableToolbarItem { Order = ToolbarItemOrder.Secondary, Text = "Mark As Sent" };
                    sentMenuItem.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsSentCommand", source: NameEntry));
                    sentMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));
                    ToolbarItems.Add(sentMenuItem);

                    createPurchaseReturnMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "CreatePurchaseReturnCommand",
                    });

                    createPurchaseReturnMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowAfterApprovedButton",
                    });

                    createPurchaseReturnMenuItem.Order = ToolbarItemOrder.Secondary;
                    createPurchaseReturnMenuItem.Text = "Create Purchase Return";
                    ToolbarItems.Add(createPurchaseReturnMenuItem);


                    // Copy, Download PDF and Send all bind IsVisible to ShowCopyPrintButton and so
                    // share one visibility state.
                    copyPurchaseInvoiceMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "CopyPurchaseInvoiceCommand",
                    });

                    copyPurchaseInvoiceMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowCopyPrintButton",
                    });

                    copyPurchaseInvoiceMenuItem.Order = ToolbarItemOrder.Secondary;
                    copyPurchaseInvoiceMenuItem.Text = "Copy";
                    ToolbarItems.Add(copyPurchaseInvoiceMenuItem);

                    downloadPDFMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "PDFCommand",
                    });

                    downloadPDFMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowCopyPrintButton",
                    });

                    downloadPDFMenuItem.Order = ToolbarItemOrder.Secondary;
                    downloadPDFMenuItem.Text = "Download PDF";
                    ToolbarItems.Add(downloadPDFMenuItem);

                    sendMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "SendCommand",
                    });

                    sendMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowCopyPrintButton",
                    });

                    sendMenuItem.Order = ToolbarItemOrder.Secondary;
                    sendMenuItem.Text = "Send";
                    ToolbarItems.Add(sendMenuItem);
                    
                    
                    // Payment Reminder is added last, so it is the bottom entry of the overflow
                    // menu, and it has its own flag.
                    paymentReminderMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "PaymentReminderCommand",
                    });
                    
                    paymentReminderMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowPaymentReminderButton",
                    });
                    
                    paymentReminderMenuItem.Order = ToolbarItemOrder.Secondary;
                    paymentReminderMenuItem.Text = "Payment Reminder";
                    ToolbarItems.Add(paymentReminderMenuItem);
                    break;

                // No toolbar items are added for any platform other than iOS or Android.
                default:
                    break;

            }
        }
        /// <summary>
        /// Returns a template for one invoice line. Its bindings have no Source, so each path
        /// (Product.Name, MyQuantity, Price, NetAmount, SerialNumber and so on) is read from the
        /// line item the list assigns to the cell.
        /// </summary>
        private DataTemplate CreateDetailItemTemplate()
        {
            // The lambda runs each time the list creates a cell, so every cell gets its own
            // controls and the resource lookups are repeated for each one.
            return new DataTemplate(() =>
            {
                // Looked up once per cell and reused for the price, discount, tax and net amount
                // bindings. If the key is found in neither resource dictionary, this is null.
                var decimalConverter = FindResource("DecimalConverter") as IValueConverter;

                var viewCell = new ViewCell();

                var rootGrid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(2),
                    BackgroundColor = Color.Transparent
                };

                // The shadow is on only for Android, iOS and UWP; on any other platform HasShadow
                // is false.
                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1, 6, 1, 1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android
                        || Device.RuntimePlatform == Device.iOS
                        || Device.RuntimePlatform == Device.UWP
                };
                // The border colour follows each line's BorderColor property.
                frame.SetBinding(Frame.BorderColorProperty, new Binding("BorderColor", BindingMode.TwoWay));

                var grid = new Grid
                {
                    StyleId = "grid",
                    Padding = new Thickness(10, 10, 10, 10),
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var contentGrid = new Grid { RowSpacing = 0 };
                // The two star widths split the row in proportion 70:30: product and amounts on
                // the left, net amount on the right.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

                // Product, description and line amounts
                var productGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                // Row 0, column 0 of contentGrid. contentGrid declares no rows, so the Grid
                // creates rows 0 and 1 as children are placed in them.
                Grid.SetRow(productGrid, 0);
                Grid.SetColumn(productGrid, 0);
                productGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var productStack = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(productStack, 0);
                Grid.SetColumn(productStack, 0);

                var productNameStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                var productNameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = FindResource("HeadingLableFont") as Style
                };
                // The string overload binds Label.Text straight to the nested Product.Name path on
                // the line item.
                productNameLabel.SetBinding(Label.TextProperty, "Product.Name");
                productNameStack.Children.Add(productNameLabel);
                productStack.Children.Add(productNameStack);

                var descriptionStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                var description = new Label { StyleId = "description" };
                // The description label is hidden through StringNullOrEmptyBoolConverter, so lines
                // without a description take no vertical space.
                description.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: FindResource("StringNullOrEmptyBoolConverter") as IValueConverter));
                description.LineBreakMode = LineBreakMode.WordWrap;
                description.Style = FindResource("LableFont") as Style;
                description.SetBinding(Label.TextProperty, "Description");
                descriptionStack.Children.Add(description);
                productStack.Children.Add(descriptionStack);

                var amountsStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 13
                };

                var quantityStack = new StackLayout { Orientation = StackOrientation.Vertical };
                quantityStack.Children.Add(CreateCaptionLabel("Qty"));
                var quantityLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = FindResource("LableFont") as Style
                };
                // The "#,0.00" format groups thousands and keeps two decimals; for example 1234.5
                // is shown as "1,234.50" and 0 as "0.00".
                quantityLabel.SetBinding(Label.TextProperty, new Binding("MyQuantity", stringFormat: "{0:#,0.00}"));
                quantityStack.Children.Add(quantityLabel);
                amountsStack.Children.Add(quantityStack);

                var priceStack = new StackLayout { Orientation = StackOrientation.Vertical };
                priceStack.Children.Add(CreateCaptionLabel("Price"));
                var priceLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = FindResource("LableFont") as Style
                };
                // The price label has no Text binding of its own. Its text is supplied through
                // this DecimalFormatBehavior, whose Text is bound to Price through
                // DecimalConverter.
                var priceBehavior = new DecimalFormatBehavior();
                priceBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("Price", converter: decimalConverter));
                priceLabel.Behaviors.Add(priceBehavior);
                priceStack.Children.Add(priceLabel);
                amountsStack.Children.Add(priceStack);

                var discountStack = new StackLayout { Orientation = StackOrientation.Vertical };
                discountStack.Children.Add(CreateCaptionLabel("Disc"));
                var discountLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = FindResource("LableFont") as Style
                };
                // The discount is bound directly to Label.Text through DecimalConverter, with no
                // format string and no behavior.
                discountLabel.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: decimalConverter));
                discountStack.Children.Add(discountLabel);
                amountsStack.Children.Add(discountStack);

                var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
                var taxCaptionLabel = CreateCaptionLabel("Tax Amount");
                // The caption and the value below both use IfDecimalValueExistConverter on
                // TaxAmount, so the "Tax Amount" heading and its number show or hide together.
                taxCaptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: FindResource("IfDecimalValueExistConverter") as IValueConverter));
                taxStack.Children.Add(taxCaptionLabel);
                var taxAmountLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Style = FindResource("LableFont") as Style
                };
                taxAmountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: FindResource("IfDecimalValueExistConverter") as IValueConverter));
                // The tax amount goes through decimalConverter and the "0.00" format. Only the
                // label's visibility, not its text, depends on whether a tax amount exists.
                taxAmountLabel.SetBinding(Label.TextProperty, new Binding("TaxAmount", BindingMode.TwoWay, decimalConverter, stringFormat: "{0:0.00}"));
                taxStack.Children.Add(taxAmountLabel);
                amountsStack.Children.Add(taxStack);

                productStack.Children.Add(amountsStack);
                productGrid.Children.Add(productStack);
                contentGrid.Children.Add(productGrid);

                // Net amount, tax rate and validation state
                var netAmountGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // Column 1 is the 30-star column, and EndAndExpand pushes this block to the right
                // edge of the cell.
                Grid.SetRow(netAmountGrid, 0);
                Grid.SetColumn(netAmountGrid, 1);

                var netAmountOuterStack = new StackLayout { Orientation = StackOrientation.Vertical };

                var netAmountStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                var netAmountLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = FindResource("LableFont") as Style
                };
                // As with the price, the net amount reaches the label through a
                // DecimalFormatBehavior bound to NetAmount, not through a Text binding.
                var netAmountBehavior = new DecimalFormatBehavior();
                netAmountBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("NetAmount", converter: decimalConverter));
                netAmountLabel.Behaviors.Add(netAmountBehavior);
                netAmountStack.Children.Add(netAmountLabel);
                netAmountOuterStack.Children.Add(netAmountStack);

                var taxRateLabel = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
                // The tax-rate line is shown through ValidObjectConverter on TaxId, while its text
                // comes from TaxRate. A rate of 12.5 renders as "+12.50% Tax".
                taxRateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxId", converter: FindResource("ValidObjectConverter") as IValueConverter));
                taxRateLabel.Style = FindResource("LableFont") as Style;
                taxRateLabel.SetBinding(Label.TextProperty, new Binding("TaxRate", stringFormat: "+{0:#,0.00}% Tax"));
                taxRateLabel.TextColor = Color.FromHex("#1AA1D6");
                netAmountOuterStack.Children.Add(taxRateLabel);

                var validationErrorLabel = new Label();
                // The text is a fixed string; only its visibility changes, following the line's
                // DisplayError flag.
                validationErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
                validationErrorLabel.Style = FindResource("LableFont") as Style;
                validationErrorLabel.Text = "Validation Error";
                validationErrorLabel.TextColor = Color.Red;
                netAmountOuterStack.Children.Add(validationErrorLabel);

                netAmountGrid.Children.Add(netAmountOuterStack);
                contentGrid.Children.Add(netAmountGrid);

                // Serial number
                var serialNumberGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                // Row 1 spans both columns, so the serial number can use the full width under the
                // product and net-amount blocks.
                Grid.SetRow(serialNumberGrid, 1);
                Grid.SetColumn(serialNumberGrid, 0);
                Grid.SetColumnSpan(serialNumberGrid, 2);
                serialNumberGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var serialNumberOuterStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(serialNumberOuterStack, 0);
                Grid.SetColumn(serialNumberOuterStack, 0);

                var serialNumberStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                var serialNumberLabel = new Label { StyleId = "LblSerialNumber" };
                // Hidden through StringNullOrEmptyBoolConverter when the line has no serial
                // number, as with the description.
                serialNumberLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SerialNumber", converter: FindResource("StringNullOrEmptyBoolConverter") as IValueConverter));
                serialNumberLabel.LineBreakMode = LineBreakMode.WordWrap;
                serialNumberLabel.Style = FindResource("LableFont") as Style;
                serialNumberLabel.SetBinding(Label.TextProperty, "SerialNumber");
                serialNumberStack.Children.Add(serialNumberLabel);
                serialNumberOuterStack.Children.Add(serialNumberStack);
                serialNumberGrid.Children.Add(serialNumberOuterStack);
                contentGrid.Children.Add(serialNumberGrid);

                // The tree is assembled bottom up: contentGrid into grid, grid into the frame, the
                // frame into rootGrid, and rootGrid becomes the ViewCell's view.
                grid.Children.Add(contentGrid);
                frame.Content = grid;
                rootGrid.Children.Add(frame);
                viewCell.View = rootGrid;
                return viewCell;
            });
        }

        /// <summary>
        /// Resolves a style or converter by key. It checks the page's own Resources first and then
        /// the application's, so a page-level entry overrides an application entry with the same
        /// key. If neither has the key, it returns null, and callers' "as" casts then yield a null
        /// Style or converter.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // The null-conditional guards the case where Application.Current or its Resources is
            // not set, so the lookup falls through to null instead of throwing.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Builds the invoice header above the lines: vendor, series and number, dates, currency,
        /// reference, master group, comments and attachments, bound to the form's view model.
        /// </summary>
        private DataTemplate CreateHeaderTemplate()
        {
            // Each instantiation builds a new StackLayout. The bindings inside have no Source, so
            // paths such as VendorList and PurchaseInvoice.Number resolve against the header's
            // binding context.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Padding = new Thickness(5) };

                // The vendor picker is enabled by IsVendorEnabled rather than the IsEnabled flag
                // used by most other fields, so the vendor can be locked separately. Each
                // SelectionChanged event runs VendorChangeCommand.
                var vendor = new SfAutoComplete { Watermark = "Vendor", DisplayMemberPath = "Name", Style = FindResource("SfAutoCompleteStyle") as Style };
                vendor.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("VendorList"));
                vendor.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedVendor", BindingMode.TwoWay));
                vendor.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsVendorEnabled"));
                vendor.Behaviors.Add(CreateCommandBehavior("VendorChangeCommand", "SelectionChanged"));
                layout.Children.Add(vendor);
                // Placed right under the vendor field; it shows the first error stored under the
                // "VendorId" key of ValidationErrors.
                layout.Children.Add(CreateErrorLabel("VendorId"));

                layout.Children.Add(CreateCaptionLabel("Series"));
                var series = new SfComboBox { Style = FindResource("SfComboBoxStyle") as Style };
                series.SetBinding(SfComboBox.DataSourceProperty, new Binding("SeriesList"));
                series.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedSeries", BindingMode.TwoWay));
                // The series combo binds SelectedItem two-way to SelectedSeries and also binds its
                // Text to PurchaseInvoice.Series in the default mode.
                series.SetBinding(SfComboBox.TextProperty, new Binding("PurchaseInvoice.Series"));
                series.Behaviors.Add(CreateCommandBehavior("SeriesChangeCommand", "SelectionChanged"));
                layout.Children.Add(series);
                layout.Children.Add(CreateErrorLabel("Series"));

                // Two-way binding writes a typed number back to PurchaseInvoice.Number; the
                // placeholder shows while the number is empty.
                var number = new Entry { Placeholder = "Auto Generated Number", Style = FindResource("EntryStyle") as Style };
                number.SetBinding(Entry.TextProperty, new Binding("PurchaseInvoice.Number", BindingMode.TwoWay));
                number.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(number);
                layout.Children.Add(CreateErrorLabel("Number"));

                layout.Children.Add(CreateCaptionLabel("Date"));
                var date = new DatePicker { FontSize = 12, TextColor = Color.Black };
                // Both date pickers bind two-way through UtcToLocalDateTimeConverter, which
                // converts in both directions between the stored value and the picker's date.
                date.SetBinding(DatePicker.DateProperty, new Binding("PurchaseInvoice.Date", BindingMode.TwoWay, FindResource("UtcToLocalDateTimeConverter") as IValueConverter));
                date.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(date);

                layout.Children.Add(CreateCaptionLabel("Due Date"));
                var dueDate = new DatePicker { FontSize = 12, TextColor = Color.Black };
                dueDate.SetBinding(DatePicker.DateProperty, new Binding("PurchaseInvoice.DueDate", BindingMode.TwoWay, FindResource("UtcToLocalDateTimeConverter") as IValueConverter));
                dueDate.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(dueDate);

                layout.Children.Add(CreateCaptionLabel("Currency"));
                // Currencies are listed by their Code property; the chosen one flows two-way into
                // SelectedCurrency.
                var currency = new SfComboBox { DisplayMemberPath = "Code", Style = FindResource("SfComboBoxStyle") as Style };
                currency.SetBinding(SfComboBox.DataSourceProperty, new Binding("CurrencyList"));
                currency.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedCurrency", BindingMode.TwoWay));
                currency.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(currency);

                // The numeric keyboard and DecimalConverter handle decimal input.
                // ExchangeRateChangeCommand runs on Unfocused, so it fires once when the user
                // leaves the field rather than on every keystroke.
                var exchangeRate = new Entry { Placeholder = "Exchange Rate", Keyboard = Keyboard.Numeric, Style = FindResource("EntryStyle") as Style };
                exchangeRate.SetBinding(Entry.TextProperty, new Binding("PurchaseInvoice.ExchangeRate", BindingMode.TwoWay, FindResource("DecimalConverter") as IValueConverter));
                exchangeRate.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));
                exchangeRate.Behaviors.Add(CreateCommandBehavior("ExchangeRateChangeCommand", "Unfocused"));
                layout.Children.Add(exchangeRate);
                var exchangeRateMessage = new Label { FontSize = 12, TextColor = Color.Gray };
                // This message and the exchange rate entry share the ShowExchangeRate flag, so
                // they appear together.
                exchangeRateMessage.SetBinding(Label.TextProperty, new Binding("PurchaseInvoice.ExchangeRateMessage"));
                exchangeRateMessage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));
                layout.Children.Add(exchangeRateMessage);

                var reference = new Entry { Placeholder = "Reference", Style = FindResource("EntryStyle") as Style };
                reference.SetBinding(Entry.TextProperty, new Binding("PurchaseInvoice.Reference", BindingMode.TwoWay));
                reference.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(reference);

                layout.Children.Add(CreateCaptionLabel("Master Group"));
                var masterGroup = new SfComboBox { DisplayMemberPath = "Name", Style = FindResource("SfComboBoxStyle") as Style };
                masterGroup.SetBinding(SfComboBox.DataSourceProperty, new Binding("MasterGroupsList"));
                masterGroup.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedMasterGroup", BindingMode.TwoWay));
                masterGroup.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(masterGroup);

                // The fixed HeightRequest gives the multi-line editor about three lines of room;
                // its text is bound two-way to the invoice's Comments.
                var comments = new Editor { Placeholder = "Comments", HeightRequest = 60 };
                comments.SetBinding(Editor.TextProperty, new Binding("PurchaseInvoice.Comments", BindingMode.TwoWay));
                comments.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
                layout.Children.Add(comments);

                var attach = new Button { Text = "Attachments" };
                // Unlike the other header fields, the Attachments button has no IsEnabled binding;
                // its command is TakeAttachment.
                attach.SetBinding(Button.CommandProperty, new Binding("TakeAttachment"));
                layout.Children.Add(attach);
                var attachments = new StackLayout();
                // BindableLayout builds one row from the inner template for each item in
                // PurchaseInvoice.Attachments.
                attachments.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PurchaseInvoice.Attachments"));
                BindableLayout.SetItemTemplate(attachments, new DataTemplate(() =>
                {
                    var row = new StackLayout { Orientation = StackOrientation.Horizontal };
                    var name = new Label { FontSize = 14, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
                    name.SetBinding(Label.TextProperty, new Binding("Name"));
                    row.Children.Add(name);
                    var options = new Button { Text = "..." };
                    // Each row's binding context is the attachment itself, so the command is
                    // reached through listView's BindingContext. The "." parameter passes the
                    // attachment the row represents.
                    options.SetBinding(Button.CommandProperty, new Binding("BindingContext.AttachmentOptions", source: listView));
                    options.SetBinding(Button.CommandParameterProperty, new Binding("."));
                    row.Children.Add(options);
                    return row;
                }));
                layout.Children.Add(attachments);

                // Opens line entry through PurchaseInvoiceDetailCommand. Both its border colour
                // and its enabled state are bound, so the form can highlight or block adding
                // lines.
                var addDetail = new SfButton { Text = "Add Product Detail", Style = FindResource("SfDetailButton") as Style };
                addDetail.SetBinding(SfButton.CommandProperty, new Binding("PurchaseInvoiceDetailCommand"));
                addDetail.SetBinding(SfButton.BorderColorProperty, new Binding("PurchaseInvoiceDetailButtonBorderColor"));
                addDetail.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsDetailEnabled"));
                layout.Children.Add(addDetail);

                // A fixed "Items" heading ends the header, directly above the invoice lines.
                var lines = new Label { Text = "Items", FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
                layout.Children.Add(lines);
                return layout;
            });
        }

        /// <summary>
        /// Connects a control event, named by string, to a command bound by path. For example,
        /// ("VendorChangeCommand", "SelectionChanged") runs VendorChangeCommand whenever the vendor
        /// selection changes.
        /// </summary>
        private EventToCommandBehavior CreateCommandBehavior(string commandPath, string eventName)
        {
            var behavior = new EventToCommandBehavior { EventName = eventName };
            // The command is bound by a relative path rather than assigned directly, so it is
            // resolved through the binding context at run time.
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            return behavior;
        }

        /// <summary>
        /// Builds a red error line for one field. The indexer path for "VendorId" becomes
        /// PurchaseInvoice.ValidationErrors[VendorId].
        /// </summary>
        private Label CreateErrorLabel(string propertyName)
        {
            var errorPath = "PurchaseInvoice.ValidationErrors[" + propertyName + "]";
            var label = new Label { FontSize = 12, TextColor = Color.Red };
            // Visibility and text read the same entry through different converters:
            // ValidPropertyConverter decides whether the label shows, and
            // FirstValidationErrorConverter supplies the message text.
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(errorPath, converter: FindResource("ValidPropertyConverter") as IValueConverter));
            label.SetBinding(Label.TextProperty, new Binding(errorPath, converter: FindResource("FirstValidationErrorConverter") as IValueConverter));
            return label;
        }
    }
}
