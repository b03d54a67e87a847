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

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseInvoiceFormView : ContentPage
    {
        public object NameEntry { get; }


        /// <summary>
        /// Builds the toolbar in code for each platform. InitializeComponent has to run first,
        /// because every Binding below reads Confirmation at the moment it is built. Anything
        /// Confirmation refers to after that point is not seen.
        /// </summary>
        public PurchaseInvoiceFormView()
        {
            InitializeComponent();
            // Every item is created whatever the platform. On iOS only menuItem is added to the
            // toolbar.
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
            

            // Items are added per platform. Android lists each action in the overflow menu, while
            // iOS shows a single icon that opens an action sheet.
            switch (Device.RuntimePlatform)
            {
                // The single iOS button hands the whole workflow to DisplayActionSheetCommand, so
                // iOS has no per-action visibility bindings here. Which choices the sheet offers
                // is up to that command.
                case Device.iOS:
                    menuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "DisplayActionSheetCommand",
                    });
                    // A Binding with no Path binds to the source object itself, so the
                    // action-sheet command receives Confirmation itself as its CommandParameter.
                    menuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = Confirmation
                    });

                    menuItem.IsVisible = true;
                    menuItem.IconImageSource = "toolbar.png";
                    // Primary keeps the icon on the bar itself instead of in an overflow menu.
                    menuItem.Order = ToolbarItemOrder.Primary;
                    ToolbarItems.Add(menuItem);
                    break;

                // Android items appear in the overflow menu in the order they are added below.
                // Reordering the Add calls reorders the menu.
                case Device.Android:
                    // Paths are plain strings resolved at runtime. A renamed view-model property
                    // only breaks the binding silently, with no build error.
                    saveAndCloseMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "SaveCommand",
                    });

                    // The four save variants share ShowSaveButton, so they always show or hide
                    // together.
                    saveAndCloseMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowSaveButton",
                    });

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

                    // Only the approve and revise actions receive Confirmation as a parameter. The
                    // other commands get no CommandParameter from this page.
                    saveAndApproveMenuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = Confirmation
                    });

                    saveAndApproveMenuItem.Order = ToolbarItemOrder.Secondary;
                    saveAndApproveMenuItem.Text = "Save And Approve";
                    ToolbarItems.Add(saveAndApproveMenuItem);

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

                    // This second "Revise" item has the same text as the one above. The two differ
                    // only in the flag and command they bind to: ShowAfterApprovedButton with
                    // OpenReviseCommand here, and ShowReviseButton with ReviseCommand above.
                    afterApprovedReviseMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "OpenReviseCommand",
                    });

                    // ShowAfterApprovedButton also controls Void and Create Purchase Return, so
                    // all three appear together.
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

                    voidMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "ShowAfterApprovedButton",
                    });

                    voidMenuItem.Order = ToolbarItemOrder.Secondary;
                    voidMenuItem.Text = "Void";
                    ToolbarItems.Add(voidMenuItem);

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


                    copyPurchaseInvoiceMenuItem.SetBinding(MenuItem.CommandProperty, new Binding()
                    {
                        Source = NameEntry,
                        Path = "CopyPurchaseInvoiceCommand",
                    });

                    // Copy, Download PDF and Send all follow ShowCopyPrintButton.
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
                    
                    
                    // Payment Reminder has its own visibility flag, separate from the copy and
                    // print group.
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

                // Platforms other than iOS and Android get no toolbar items from this page.
                default:
                    break;

            }
        }
    }
}
