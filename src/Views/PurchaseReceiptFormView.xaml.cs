/*
 * Builds a purchase receipt form page: after loading the XAML it gives the list view a header
 * built from FormContentTemplate, then adds toolbar items for the current platform. Each item
 * binds its Command, and usually its IsVisible, to members of the view-model returned by
 * NameEntry, so the view-model's flags decide which actions show. On iOS a single icon opens an
 * action sheet. On Android a list of overflow menu items is added instead, several of which share
 * SaveCommand and differ only in the string they pass as CommandParameter.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;
using LorroTix.ViewModels;
using Syncfusion.ListView.XForms;


namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReceiptFormView : ContentPage
    {
		/// <summary>
		/// Casts BindingContext to PurchaseReceiptFormViewModel but exposes it as object; a null
		/// context comes back as null, while a context of any other type makes the cast throw
		/// InvalidCastException.
		/// </summary>
		public object NameEntry => (PurchaseReceiptFormViewModel)BindingContext;

        public PurchaseReceiptFormView()
        {
			// Must run first: it creates the named listView element used on the next line.
			InitializeComponent();
			// LoadDataTemplate is passed as a factory method, and root = this gives the created
			// header content a reference back to this page.
			listView.HeaderTemplate = new DataTemplate(new FormContentTemplate { root = this }.LoadDataTemplate);
			// Only iOS and Android are handled; on any other platform the page gets no toolbar
			// items.
			switch ( Device.RuntimePlatform )
			{
				case Device.iOS:
				{
					BindableToolbarItem tbiActionSheet = new Controls.BindableToolbarItem();
					// NameEntry is read once, here, and becomes the fixed Source of the binding,
					// so it binds to whatever BindingContext holds at construction, and a later
					// BindingContext change does not retarget these items.
					tbiActionSheet.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
					tbiActionSheet.IsVisible = true;
					// Primary order places this icon directly on the bar rather than in the
					// overflow menu.
					tbiActionSheet.IconImageSource = "toolbar.png";
					tbiActionSheet.Order = ToolbarItemOrder.Primary;
					this.ToolbarItems.Add(tbiActionSheet);
					break;
				}
				case Device.Android:
				{
					BindableToolbarItem tbiSaveClose = new Controls.BindableToolbarItem();
					// The four save items bind to the same SaveCommand; the parameter bound on the
					// next line tells them apart.
					tbiSaveClose.SetBinding(BindableToolbarItem.CommandProperty      , new Binding { Source = NameEntry, Path = "SaveCommand" });
					// A Binding with a constant Source and no Path yields the string itself, so
					// this item passes "SaveAndClose" to SaveCommand.
					tbiSaveClose.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndClose" });
					// All four save items share ShowSaveButton, so they appear and disappear
					// together.
					tbiSaveClose.SetBinding(BindableToolbarItem.IsVisibleProperty    , new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					// Secondary order puts the item in the overflow menu, where items are listed
					// in the order they are added.
					tbiSaveClose.Order = ToolbarItemOrder.Secondary;
					tbiSaveClose.Text = "Save And Close";
					this.ToolbarItems.Add(tbiSaveClose);
					BindableToolbarItem tbiSaveNew = new Controls.BindableToolbarItem();
					tbiSaveNew.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
					// Same command as above, with "SaveAndNew" as the parameter.
					tbiSaveNew.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndNew" });
					tbiSaveNew.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					tbiSaveNew.Order = ToolbarItemOrder.Secondary;
					tbiSaveNew.Text = "Save And New";
					this.ToolbarItems.Add(tbiSaveNew);
					BindableToolbarItem tbiSave = new Controls.BindableToolbarItem();
					tbiSave.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
					// Passes "SaveAndContinue", which the menu shows as "Save And Continue Edit".
					tbiSave.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndContinue" });
					tbiSave.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					tbiSave.Order = ToolbarItemOrder.Secondary;
					tbiSave.Text = "Save And Continue Edit";
					this.ToolbarItems.Add(tbiSave);
					BindableToolbarItem tbiApprove = new Controls.BindableToolbarItem();
					tbiApprove.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
					// Passes "SaveAndApprove", so approving goes through the save path, unlike the
					// separate Approve item below.
					tbiApprove.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndApprove" });
					tbiApprove.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					tbiApprove.Order = ToolbarItemOrder.Secondary;
					tbiApprove.Text = "Save And Approve";
					this.ToolbarItems.Add(tbiApprove);
					
					// Pending and Approve use their own commands and separate visibility flags,
					// ShowPendingOptionButton and ShowOptionButton.
					BindableToolbarItem tbiMarkAsPending = new Controls.BindableToolbarItem();
					tbiMarkAsPending.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsPendingCommand" });
					tbiMarkAsPending.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowPendingOptionButton" });
					tbiMarkAsPending.Order = ToolbarItemOrder.Secondary;
					tbiMarkAsPending.Text = "Pending";
					this.ToolbarItems.Add(tbiMarkAsPending);
					BindableToolbarItem tbiMarkAsApproved = new Controls.BindableToolbarItem();
					tbiMarkAsApproved.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsApprovedCommand" });
					tbiMarkAsApproved.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowOptionButton" });
					tbiMarkAsApproved.Order = ToolbarItemOrder.Secondary;
					tbiMarkAsApproved.Text = "Approve";
					this.ToolbarItems.Add(tbiMarkAsApproved);
					
					// Two items are labelled "Revise": this one calls SaveCommand with "Revise"
					// and follows ShowReviseButton, while the next calls OpenReviseCommand and
					// follows ShowAfterApprovedButton.
					BindableToolbarItem tbiRevise = new Controls.BindableToolbarItem();
					tbiRevise.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
					tbiRevise.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "Revise" });
					tbiRevise.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowReviseButton" });
					tbiRevise.Order = ToolbarItemOrder.Secondary;
					tbiRevise.Text = "Revise";
					this.ToolbarItems.Add(tbiRevise);
					BindableToolbarItem tbiOpenRevise = new Controls.BindableToolbarItem();
					tbiOpenRevise.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "OpenReviseCommand" });
					tbiOpenRevise.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
					tbiOpenRevise.Order = ToolbarItemOrder.Secondary;
					tbiOpenRevise.Text = "Revise";
					this.ToolbarItems.Add(tbiOpenRevise);
					BindableToolbarItem tbiMarkAsVoid = new Controls.BindableToolbarItem();
					tbiMarkAsVoid.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsVoidCommand" });
					// ShowAfterApprovedButton also controls the open-revise and Create Purchase
					// Invoice items, so all three show and hide together.
					tbiMarkAsVoid.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
					tbiMarkAsVoid.Order = ToolbarItemOrder.Secondary;
					tbiMarkAsVoid.Text = "Void";
					this.ToolbarItems.Add(tbiMarkAsVoid);
					
					BindableToolbarItem tbiCopyPurchaseReceipt = new Controls.BindableToolbarItem();
					tbiCopyPurchaseReceipt.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "CopyPurchaseReceiptCommand" });
					// ShowCopyPrintButton governs Copy, Download PDF and Send as one group.
					tbiCopyPurchaseReceipt.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
					tbiCopyPurchaseReceipt.Order = ToolbarItemOrder.Secondary;
					tbiCopyPurchaseReceipt.Text = "Copy";
					this.ToolbarItems.Add(tbiCopyPurchaseReceipt);
					BindableToolbarItem tbiCreatePurchaseInvoice = new Controls.BindableToolbarItem();
					tbiCreatePurchaseInvoice.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "CreatePurchaseInvoiceCommand" });
					// Creating a purchase invoice is tied to the same flag as Void rather than to
					// ShowCopyPrintButton.
					tbiCreatePurchaseInvoice.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
					tbiCreatePurchaseInvoice.Order = ToolbarItemOrder.Secondary;
					tbiCreatePurchaseInvoice.Text = "Create Purchase Invoice";
					this.ToolbarItems.Add(tbiCreatePurchaseInvoice);
					BindableToolbarItem tbiPDF = new Controls.BindableToolbarItem();
					// The PDF item binds only the command, with no parameter, and its visibility
					// follows the copy/print flag.
					tbiPDF.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
					tbiPDF.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
					tbiPDF.Order = ToolbarItemOrder.Secondary;
					tbiPDF.Text = "Download PDF";
					this.ToolbarItems.Add(tbiPDF);
					BindableToolbarItem tbiSend = new Controls.BindableToolbarItem();
					// Send is the last item added, so it appears at the bottom of the overflow
					// menu.
					tbiSend.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
					tbiSend.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
					tbiSend.Order = ToolbarItemOrder.Secondary;
					tbiSend.Text = "Send";
					this.ToolbarItems.Add(tbiSend);
					break;
				}
			}
        }
    }
}
