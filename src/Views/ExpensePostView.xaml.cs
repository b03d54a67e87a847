/*
 * Builds the toolbar for an expense posting page when the page is constructed, choosing the items
 * by platform. On iOS it adds one primary icon item bound to an action-sheet command. On Android
 * it adds twelve secondary items, each with its own command and a separate binding for its
 * visibility. Commands and visibility flags are looked up by property path on NameEntry, so flag
 * changes decide which items are shown, while the set of items added is fixed at construction. On
 * any other platform this constructor adds no toolbar items.
 */
namespace LorroTix.Views
{
    using LorroTix.Constants;
    using LorroTix.ViewModels;
    using System;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpensePostView : ContentPage
    {
        /// <summary>
        /// Get-only with no setter in this class, so it can only be assigned during construction;
        /// every toolbar binding below uses it as the Source and looks up command and flag names on
        /// it by path.
        /// </summary>
        public object NameEntry { get; }

        /// <summary>
        /// Each platform branch returns after adding its items, so iOS and Android items never mix
        /// on one page.
        /// </summary>
        public ExpensePostView()
        {
            // Runs before the toolbar is built. Each Binding below captures its Source, such as
            // NameEntry or Confirmation, at the moment it is created, so later reassigning them
            // does not reach these items.
            InitializeComponent();

            var action = new Controls.BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Primary
            };

            // iOS path: a single primary item that shows an icon instead of text, and whose bound
            // command receives Confirmation as its parameter.
            if (Device.RuntimePlatform == Device.iOS)
            {
                action.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "DisplayActionSheetCommand" });
                // A Binding with a Source and no Path yields the Source object itself, so the
                // command receives Confirmation as its parameter, not a property of it.
                action.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = this.Confirmation });
                // IsVisible is set directly rather than bound, so this item does not follow any
                // flag on NameEntry.
                action.IsVisible = true;
                action.IconImageSource = "toolbar.png";
                action.Order = ToolbarItemOrder.Primary;

                this.ToolbarItems.Add(action);
                return;
            }

            // Platforms other than iOS and Android get no toolbar items from this constructor.
            if (Device.RuntimePlatform != Device.Android)
                return;

            // Android path: every item is Secondary, so each appears as a text entry in the
            // overflow menu, in the order it is added.
            var SaveAndClose = new Controls.BindableToolbarItem();
            SaveAndClose.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "SaveCommand" });
            // All four save variants bind to the ShowSaveButton flag, so they appear and disappear
            // together.
            SaveAndClose.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowSaveButton" });
            SaveAndClose.Order = ToolbarItemOrder.Secondary;
            SaveAndClose.Text = "Save And Close";

            this.ToolbarItems.Add(SaveAndClose);

            var SaveAndNew = new Controls.BindableToolbarItem();
            SaveAndNew.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "SaveAndNewCommand" });
            SaveAndNew.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowSaveButton" });
            SaveAndNew.Order = ToolbarItemOrder.Secondary;
            SaveAndNew.Text = "Save And New";

            this.ToolbarItems.Add(SaveAndNew);

            var SaveAndContinue = new Controls.BindableToolbarItem();
            SaveAndContinue.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "SaveAndContinueCommand" });
            SaveAndContinue.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowSaveButton" });
            SaveAndContinue.Order = ToolbarItemOrder.Secondary;
            SaveAndContinue.Text = "Save And Continue Edit";

            this.ToolbarItems.Add(SaveAndContinue);

            var SaveAndApprove = new Controls.BindableToolbarItem();
            SaveAndApprove.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "SaveAndApproveCommand" });
            SaveAndApprove.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowSaveButton" });
            // Like the iOS item, Approve and the first Revise, this command receives Confirmation
            // as its parameter; the other three save variants get none.
            SaveAndApprove.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = this.Confirmation });
            SaveAndApprove.Order = ToolbarItemOrder.Secondary;
            SaveAndApprove.Text = "Save And Approve";

            this.ToolbarItems.Add(SaveAndApprove);

            // Pending uses its own flag, ShowPendingOptionButton, separate from the save flags.
            var pendingOption = new Controls.BindableToolbarItem();
            pendingOption.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "MarkAsPendingCommand" });
            pendingOption.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowPendingOptionButton" });
            pendingOption.Order = ToolbarItemOrder.Secondary;
            pendingOption.Text = "Pending";

            this.ToolbarItems.Add(pendingOption);

            // Option is the item labelled Approve; it runs MarkAsApprovedCommand and is shown by
            // ShowOptionButton.
            var Option = new Controls.BindableToolbarItem();
            Option.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "MarkAsApprovedCommand" });
            Option.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowOptionButton" });
            Option.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = this.Confirmation });
            Option.Order = ToolbarItemOrder.Secondary;
            Option.Text = "Approve";

            this.ToolbarItems.Add(Option);

            // Two items are labelled Revise. This one runs ReviseCommand under ShowReviseButton,
            // while the next runs OpenReviseCommand under ShowAfterApprovedButton; those two flags
            // decide which one a user sees.
            var Revise = new Controls.BindableToolbarItem();
            Revise.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "ReviseCommand" });
            Revise.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowReviseButton" });
            Revise.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = this.Confirmation });
            Revise.Order = ToolbarItemOrder.Secondary;
            Revise.Text = "Revise";

            this.ToolbarItems.Add(Revise);

            var OpenRevise = new Controls.BindableToolbarItem();
            OpenRevise.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "OpenReviseCommand" });
            OpenRevise.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowAfterApprovedButton" });
            OpenRevise.Order = ToolbarItemOrder.Secondary;
            OpenRevise.Text = "Revise";

            this.ToolbarItems.Add(OpenRevise);

            // Void shares ShowAfterApprovedButton with the second Revise item, so the two are
            // shown together.
            var VoidOption = new Controls.BindableToolbarItem();
            VoidOption.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "MarkAsVoidCommand" });
            VoidOption.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowAfterApprovedButton" });
            VoidOption.Order = ToolbarItemOrder.Secondary;
            VoidOption.Text = "Void";

            this.ToolbarItems.Add(VoidOption);

            // Copy, Download PDF and Send all follow ShowCopyPrintButton and take no command
            // parameter.
            var CopyExpense = new Controls.BindableToolbarItem();
            CopyExpense.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "CopyExpenseCommand" });
            CopyExpense.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
            CopyExpense.Order = ToolbarItemOrder.Secondary;
            CopyExpense.Text = "Copy";

            this.ToolbarItems.Add(CopyExpense);

            var DownloadPDF = new Controls.BindableToolbarItem();
            DownloadPDF.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "PDFCommand" });
            DownloadPDF.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
            DownloadPDF.Order = ToolbarItemOrder.Secondary;
            DownloadPDF.Text = "Download PDF";

            this.ToolbarItems.Add(DownloadPDF);

            // Send is added last, so it sits at the end of the overflow menu.
            var Send = new Controls.BindableToolbarItem();
            Send.SetBinding(MenuItem.CommandProperty, new Binding() { Source = this.NameEntry, Path = "SendCommand" });
            Send.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding() { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
            Send.Order = ToolbarItemOrder.Secondary;
            Send.Text = "Send";

            this.ToolbarItems.Add(Send);
        }
    }
}
