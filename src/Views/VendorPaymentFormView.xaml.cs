/*
 * Code-behind for a vendor payment form page that sets up a swipeable list and a platform-specific
 * toolbar. The constructor loads the XAML, then assigns the list's item and right-swipe templates.
 * It then adds toolbar items whose commands and visibility are bound to properties on the
 * NameEntry object. On iOS a single primary icon item is bound to an action-sheet command. On
 * Android eleven secondary items are bound one per command, and each item's visibility follows a
 * flag such as ShowSaveButton. Any other platform gets no toolbar items, because the switch has no
 * default case.
 */
using LorroTix.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms;
using LorroTix.ViewModels;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VendorPaymentFormView : ContentPage
	{
		/// <summary>
		/// Serves as the explicit Source of every toolbar binding below, so command and visibility
		/// paths resolve against this object rather than against the page's BindingContext.
		/// </summary>
		public object NameEntry { get; }

		public VendorPaymentFormView()
		{
			// Must run first, because it assigns XAML-named fields such as listView that the next
			// two lines use.
			InitializeComponent();
			// The DataTemplate calls LoadPaymentItemTemplate to build the view for each list item.
			listView.ItemTemplate = new DataTemplate(LoadPaymentItemTemplate);
			listView.RightSwipeTemplate = CreateDeleteSwipeTemplate();

			switch (Device.RuntimePlatform)
			{
				// iOS gets one icon button whose command is expected to offer the actions that
				// Android lists in its overflow menu.
				case Device.iOS:
					var saveItem = new BindableToolbarItem()
					{
					};
					saveItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
					// Visibility is set directly here, not bound, so this button shows no matter
					// what state the form is in.
					saveItem.IsVisible = true;
					saveItem.IconImageSource = "toolbar.png";
					saveItem.Order = ToolbarItemOrder.Primary;
					this.ToolbarItems.Add(saveItem);
					break;

				// Secondary items go into the overflow menu in the order they are added, so
				// reordering these blocks changes the menu order.
				case Device.Android:
					var saveAndCloseItem = new BindableToolbarItem()
					{

					};
					saveAndCloseItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
					// The four save variants share the ShowSaveButton flag, so they all appear or
					// hide together.
					saveAndCloseItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					saveAndCloseItem.Order = ToolbarItemOrder.Secondary;
					saveAndCloseItem.Text = "Save And Close";
					this.ToolbarItems.Add(saveAndCloseItem);

					var saveAndNewItem = new BindableToolbarItem()
					{

					};
					saveAndNewItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveAndNewCommand" });
					saveAndNewItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					saveAndNewItem.Order = ToolbarItemOrder.Secondary;
					saveAndNewItem.Text = "Save And New";
					this.ToolbarItems.Add(saveAndNewItem);

					var saveAndContinueItem = new BindableToolbarItem()
					{

					};
					saveAndContinueItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveAndContinueCommand" });
					saveAndContinueItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					saveAndContinueItem.Order = ToolbarItemOrder.Secondary;
					saveAndContinueItem.Text = "Save And Continue Edit";
					this.ToolbarItems.Add(saveAndContinueItem);

					var saveAndApproveItem = new BindableToolbarItem()
					{

					};
					saveAndApproveItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveAndApproveCommand" });
					saveAndApproveItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					saveAndApproveItem.Order = ToolbarItemOrder.Secondary;
					saveAndApproveItem.Text = "Save And Approve";
					this.ToolbarItems.Add(saveAndApproveItem);

					var pendingItem = new BindableToolbarItem()
					{

					};
					pendingItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsPendingCommand" });
					// Pending and Approve use separate flags (ShowPendingOptionButton and
					// ShowOptionButton), so either one can show without the other.
					pendingItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowPendingOptionButton" });
					pendingItem.Order = ToolbarItemOrder.Secondary;
					pendingItem.Text = "Pending";
					this.ToolbarItems.Add(pendingItem);

					var approvedItem = new BindableToolbarItem()
					{

					};

					approvedItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsApprovedCommand" });
					approvedItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowOptionButton" });
					approvedItem.Order = ToolbarItemOrder.Secondary;
					approvedItem.Text = "Approve";
					this.ToolbarItems.Add(approvedItem);

					var afterapprovedItem = new BindableToolbarItem()
					{

					};

					afterapprovedItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "ReviseCommand" });
					// This item and openApprovedItem both show the text "Revise", but they run
					// different commands under different visibility flags.
					afterapprovedItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowReviseButton" });
					afterapprovedItem.Order = ToolbarItemOrder.Secondary;
					afterapprovedItem.Text = "Revise";
					this.ToolbarItems.Add(afterapprovedItem);

					var openApprovedItem = new BindableToolbarItem()
					{

					};

					openApprovedItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "OpenReviseCommand" });
					openApprovedItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
					openApprovedItem.Order = ToolbarItemOrder.Secondary;
					openApprovedItem.Text = "Revise";
					this.ToolbarItems.Add(openApprovedItem);

					var markAsVoidItem = new BindableToolbarItem()
					{

					};

					markAsVoidItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsVoidCommand" });
					// Shares ShowAfterApprovedButton with openApprovedItem, so Void and that
					// second Revise entry always appear together.
					markAsVoidItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
					markAsVoidItem.Order = ToolbarItemOrder.Secondary;
					markAsVoidItem.Text = "Void";
					this.ToolbarItems.Add(markAsVoidItem);

					var pdfItem = new BindableToolbarItem()
					{

					};
					pdfItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
					// The PDF and Send items share ShowCopyPrintButton and are shown or hidden as
					// a pair.
					pdfItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
					pdfItem.Order = ToolbarItemOrder.Secondary;
					pdfItem.Text = "Download PDF";
					this.ToolbarItems.Add(pdfItem);

					var sendEmailItem = new BindableToolbarItem()
					{

					};
					sendEmailItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
					sendEmailItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
					sendEmailItem.Order = ToolbarItemOrder.Secondary;
					sendEmailItem.Text = "Send";
					this.ToolbarItems.Add(sendEmailItem);

					break;
			}
		}
	}
}
