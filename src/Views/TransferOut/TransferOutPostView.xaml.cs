using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;
using Xamarin.Forms.Xaml.Internals;
using LorroTix.Models;

namespace LorroTix.Views.TransferOut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferOutPostView : ContentPage
    {
        /// <summary>
        /// Source object for every command and visibility binding below. It is typed object, so
        /// each Path is looked up by name at runtime, and a misspelt path is not caught at compile
        /// time.
        /// </summary>
        public object NameEntry
        {
            get;
        }

        /// <summary>
        /// Builds the toolbar in code, one layout per platform. Only iOS and Android get items;
        /// every other platform gets none.
        /// </summary>
        public TransferOutPostView()
        {
            InitializeComponent();

            // Each Binding copies its Source when it is constructed. NameEntry and Confirmation
            // are therefore read here, after InitializeComponent, and later changes to them never
            // reach these items.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // On iOS a single always-visible button hands Confirmation to
                    // DisplayActionSheetCommand. That action sheet takes the place of the Android
                    // menu items, so no per-item visibility flags are bound here.
                    var PostActionButton = new BindableToolbarItem();
                    PostActionButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                    PostActionButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = Confirmation });
                    PostActionButton.IsVisible = true;
                    PostActionButton.IconImageSource = "toolbar.png";
                    PostActionButton.Order = ToolbarItemOrder.Primary;
                    ToolbarItems.Add(PostActionButton);
                    break;
                // Every item is Secondary, so it goes to the overflow menu. The order of the Add
                // calls sets the order of the menu entries.
                case Device.Android:
                    var PostSaveandCloseButton = new BindableToolbarItem();
                    // The four save variants share SaveCommand and differ only in the parameter. A
                    // Binding with a Source and no Path yields the source itself, so the command
                    // receives this exact string.
                    PostSaveandCloseButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    PostSaveandCloseButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndClose" });
                    PostSaveandCloseButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    PostSaveandCloseButton.Order = ToolbarItemOrder.Secondary;
                    PostSaveandCloseButton.Text = "Save And Close";

                    ToolbarItems.Add(PostSaveandCloseButton);

                    var PostSaveandNewButton = new BindableToolbarItem();
                    PostSaveandNewButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    PostSaveandNewButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndNew" });
                    PostSaveandNewButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    PostSaveandNewButton.Order = ToolbarItemOrder.Secondary;
                    PostSaveandNewButton.Text = "Save And New";
                    ToolbarItems.Add(PostSaveandNewButton);

                    var PostSaveandContinueEditButton = new BindableToolbarItem();
                    PostSaveandContinueEditButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    PostSaveandContinueEditButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndContinue" });
                    PostSaveandContinueEditButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    PostSaveandContinueEditButton.Order = ToolbarItemOrder.Secondary;
                    PostSaveandContinueEditButton.Text = "Save And Continue Edit";
                    ToolbarItems.Add(PostSaveandContinueEditButton);

                    // Approve and Revise pass a (mode, Confirmation) tuple instead of a bare
                    // string. SaveCommand's handling of its parameter has to accept both shapes.
                    var PostSaveandApproveButton = new BindableToolbarItem();
                    PostSaveandApproveButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    var parameterSaveandApprove = Tuple.Create<string, object>("SaveAndApprove", Confirmation);
                    PostSaveandApproveButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = parameterSaveandApprove });
                    PostSaveandApproveButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    PostSaveandApproveButton.Order = ToolbarItemOrder.Secondary;
                    PostSaveandApproveButton.Text = "Save And Approve";
                    ToolbarItems.Add(PostSaveandApproveButton);

                    // No CommandParameter is bound, so MarkAsPendingCommand receives null.
                    var PostPendingButton = new BindableToolbarItem();
                    PostPendingButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsPendingCommand" });
                    PostPendingButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowPendingOptionButton" });
                    PostPendingButton.Order = ToolbarItemOrder.Secondary;
                    PostPendingButton.Text = "Pending";
                    ToolbarItems.Add(PostPendingButton);

                    // This item's visibility follows ShowOptionButton, not
                    // ShowPendingOptionButton, so Pending and Approve can be shown or hidden
                    // independently.
                    var PostApproveButton = new BindableToolbarItem();
                    PostApproveButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsApprovedCommand" });
                    PostApproveButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowOptionButton" });
                    PostApproveButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = Confirmation });
                    PostApproveButton.Order = ToolbarItemOrder.Secondary;
                    PostApproveButton.Text = "Approve";
                    ToolbarItems.Add(PostApproveButton);

                    // There are two items labelled "Revise". This one saves through SaveCommand
                    // and is visible on ShowReviseButton. The next one runs OpenReviseCommand and
                    // is visible on ShowAfterApprovedButton. If both flags are true, two identical
                    // labels appear.
                    var PostReviseButton = new BindableToolbarItem();
                    PostReviseButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    var parameterRevise = Tuple.Create<string, object>("Revise", Confirmation);
                    PostReviseButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = parameterRevise });
                    PostReviseButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowReviseButton" });
                    PostReviseButton.Order = ToolbarItemOrder.Secondary;
                    PostReviseButton.Text = "Revise";
                    ToolbarItems.Add(PostReviseButton);

                    var PostOpenReviseButton = new BindableToolbarItem();
                    PostOpenReviseButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "OpenReviseCommand" });
                    // Shares ShowAfterApprovedButton with Void, so these two always appear and
                    // disappear together.
                    PostOpenReviseButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
                    PostOpenReviseButton.Order = ToolbarItemOrder.Secondary;
                    PostOpenReviseButton.Text = "Revise";
                    ToolbarItems.Add(PostOpenReviseButton);

                    var PostVoidButton = new BindableToolbarItem();
                    PostVoidButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsVoidCommand" });
                    PostVoidButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
                    PostVoidButton.Order = ToolbarItemOrder.Secondary;
                    PostVoidButton.Text = "Void";
                    ToolbarItems.Add(PostVoidButton);

                    // Copy, Download PDF and Send all bind to ShowCopyPrintButton and toggle as
                    // one group.
                    var TransferOutSDKCopyButton = new BindableToolbarItem();
                    TransferOutSDKCopyButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "CopyTransferOutCommand" });
                    TransferOutSDKCopyButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    TransferOutSDKCopyButton.Order = ToolbarItemOrder.Secondary;
                    TransferOutSDKCopyButton.Text = "Copy";
                    ToolbarItems.Add(TransferOutSDKCopyButton);

                    var TransferOutSDKPDFButton = new BindableToolbarItem();
                    TransferOutSDKPDFButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                    TransferOutSDKPDFButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    TransferOutSDKPDFButton.Order = ToolbarItemOrder.Secondary;
                    TransferOutSDKPDFButton.Text = "Download PDF";
                    ToolbarItems.Add(TransferOutSDKPDFButton);

                    var TransferOutSDKSendButton = new BindableToolbarItem();
                    TransferOutSDKSendButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                    TransferOutSDKSendButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    TransferOutSDKSendButton.Order = ToolbarItemOrder.Secondary;
                    TransferOutSDKSendButton.Text = "Send";
                    ToolbarItems.Add(TransferOutSDKSendButton);

                    break;
            }
        }
    }
}
