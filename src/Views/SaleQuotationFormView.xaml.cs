using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LorroTix.Controls;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Behaviors;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleQuotationFormView : ContentPage
	{
		private SaleQuotationFormView SaleQuotationForm;
		private SfListView listView;
		private DataTemplate RightSwipeTemplate;
		private SfPopupLayout Confirmation;

       
        /// <summary>
        /// Every binding below uses this as its Source. A null Source makes a Xamarin.Forms binding
        /// resolve against the target's BindingContext, so the command and visibility paths resolve
        /// against whatever context the toolbar items receive from the page.
        /// </summary>
        public object NameEntry
        {
            get
            {
                return null;
            }
        }

        public SaleQuotationFormView ()
		{
			// Runs first, so any toolbar items declared in XAML come before the ones added here.
			InitializeComponent ();

            var actionSheetButton = new BindableToolbarItem();

            var saveAndClose = new BindableToolbarItem();
            var saveAndNew = new BindableToolbarItem();
            var saveAndContinue = new BindableToolbarItem();
            var saveAndApprove = new BindableToolbarItem();

            var markAsPending = new BindableToolbarItem();
            var markAsApproved = new BindableToolbarItem();

            var revise = new BindableToolbarItem();
            var openRevise = new BindableToolbarItem();

            var markAsAccepted = new BindableToolbarItem();
            var markAsDeclined = new BindableToolbarItem();

            var createSaleInvoice = new BindableToolbarItem();
            var createSaleOrder = new BindableToolbarItem();
            var createSaleDelivery = new BindableToolbarItem();

            var copySaleQuotation = new BindableToolbarItem();
            var pdf = new BindableToolbarItem();
            var send = new BindableToolbarItem();

            // The controls for each platform are chosen once, at construction. Every item is
            // created above, but only the branch for the running platform adds any of them to
            // ToolbarItems.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:

                    // On iOS the only toolbar entry is a single icon. Its command must present
                    // every action that the Android menu lists one by one.
                    actionSheetButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "DisplayActionSheetCommand" });
                    actionSheetButton.IsVisible = true;
                    actionSheetButton.IconImageSource = "toolbar.png";
                    actionSheetButton.Order = ToolbarItemOrder.Primary;
                    this.ToolbarItems.Add(actionSheetButton);

                    break;
                case Device.Android:

                    saveAndClose.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    // A binding with a Source and no Path passes the Source object itself, so the
                    // command receives the literal string "SaveAndClose". The four save entries
                    // and Revise share SaveCommand and differ only by this string. Any parameter
                    // renamed here must match what SaveCommand handles.
                    saveAndClose.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndClose" });
                    // The four save entries share ShowSaveButton and are always shown or hidden as
                    // a group.
                    saveAndClose.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    // Secondary places the entry in the Android overflow menu. Entries appear in
                    // the order they are added, so moving a block reorders the menu.
                    saveAndClose.Order = ToolbarItemOrder.Secondary;
                    saveAndClose.Text = "Save And Close";
                    this.ToolbarItems.Add(saveAndClose);

                    saveAndNew.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    saveAndNew.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndNew" });
                    saveAndNew.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    saveAndNew.Order = ToolbarItemOrder.Secondary;
                    saveAndNew.Text = "Save And New";
                    this.ToolbarItems.Add(saveAndNew);

                    saveAndContinue.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    saveAndContinue.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndContinue" });
                    saveAndContinue.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    saveAndContinue.Order = ToolbarItemOrder.Secondary;
                    saveAndContinue.Text = "Save And Continue Edit";
                    this.ToolbarItems.Add(saveAndContinue);

                    saveAndApprove.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    saveAndApprove.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndApprove" });
                    saveAndApprove.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    saveAndApprove.Order = ToolbarItemOrder.Secondary;
                    saveAndApprove.Text = "Save And Approve";
                    this.ToolbarItems.Add(saveAndApprove);

                    markAsPending.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsPendingCommand" });
                    markAsPending.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowPendingOptionButton" });
                    markAsPending.Order = ToolbarItemOrder.Secondary;
                    markAsPending.Text = "Pending";
                    this.ToolbarItems.Add(markAsPending);

                    markAsApproved.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsApprovedCommand" });
                    // Approve is gated by ShowOptionButton, not by a flag of its own. Anything
                    // else bound to that property changes with it.
                    markAsApproved.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowOptionButton" });
                    markAsApproved.Order = ToolbarItemOrder.Secondary;
                    markAsApproved.Text = "Approve";
                    this.ToolbarItems.Add(markAsApproved);

                    // This Revise entry goes through SaveCommand with the parameter "Revise". The
                    // entry after it has the same label but calls OpenReviseCommand.
                    // ShowReviseButton and ShowOpenReviseButton decide which of the two appears.
                    revise.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    revise.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "Revise" });
                    revise.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowReviseButton" });
                    revise.Order = ToolbarItemOrder.Secondary;
                    revise.Text = "Revise";
                    this.ToolbarItems.Add(revise);

                    // The same text as the entry above, with a different command and flag. A user
                    // sees one "Revise" when only one flag is true, and two identical entries when
                    // both are true.
                    openRevise.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "OpenReviseCommand" });
                    openRevise.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowOpenReviseButton" });
                    openRevise.Order = ToolbarItemOrder.Secondary;
                    openRevise.Text = "Revise";
                    this.ToolbarItems.Add(openRevise);

                    markAsAccepted.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsAcceptedCommand" });
                    markAsAccepted.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowAcceptedButton" });
                    markAsAccepted.Order = ToolbarItemOrder.Secondary;
                    markAsAccepted.Text = "Accepted";
                    this.ToolbarItems.Add(markAsAccepted);

                    markAsDeclined.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsDeclinedCommand" });
                    markAsDeclined.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowDeclinedButton" });
                    markAsDeclined.Order = ToolbarItemOrder.Secondary;
                    markAsDeclined.Text = "Declined";
                    this.ToolbarItems.Add(markAsDeclined);

                    createSaleInvoice.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CreateSaleInvoiceCommand" });
                    createSaleInvoice.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCreateInvoiceButton" });
                    createSaleInvoice.Order = ToolbarItemOrder.Secondary;
                    createSaleInvoice.Text = "Create Invoice";
                    this.ToolbarItems.Add(createSaleInvoice);

                    createSaleOrder.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CreateSaleOrderCommand" });
                    createSaleOrder.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCreateOrderButton" });
                    createSaleOrder.Order = ToolbarItemOrder.Secondary;
                    createSaleOrder.Text = "Create Order";
                    this.ToolbarItems.Add(createSaleOrder);

                    createSaleDelivery.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CreateSaleDeliveryCommand" });
                    createSaleDelivery.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCreateDeliveryButton" });
                    createSaleDelivery.Order = ToolbarItemOrder.Secondary;
                    createSaleDelivery.Text = "Create Delivery";
                    this.ToolbarItems.Add(createSaleDelivery);

                    // Copy, Download PDF and Send all read ShowCopyPrintButton, so they always
                    // appear and disappear together.
                    copySaleQuotation.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CopySaleQuotationCommand" });
                    copySaleQuotation.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    copySaleQuotation.Order = ToolbarItemOrder.Secondary;
                    copySaleQuotation.Text = "Copy";
                    this.ToolbarItems.Add(copySaleQuotation);

                    pdf.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "PDFCommand" });
                    pdf.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    pdf.Order = ToolbarItemOrder.Secondary;
                    pdf.Text = "Download PDF";
                    this.ToolbarItems.Add(pdf);

                    send.SetBinding(MenuItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SendCommand" });
                    send.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    send.Order = ToolbarItemOrder.Secondary;
                    send.Text = "Send";
                    this.ToolbarItems.Add(send);

                    break;
                // Any platform other than iOS and Android gets no added toolbar items, so none of
                // these actions can be reached from this page.
                default:
                    break;
            }
        }

		/// <summary>
		/// Swipe and tap events reach view-model commands through the shared
		/// "LocalSyncfusionListConverter" resource, which must exist before construction.
		/// </summary>
		private void InitializeComponent()
		{
			this.SetBinding(Page.TitleProperty, "PageTitle");

			var layout = new StackLayout();

			var list = new SfListView
			{
				AllowSwiping = true,
				AutoFitMode = AutoFitMode.DynamicHeight,
				FocusBorderThickness = new Thickness(0),
				IsScrollBarVisible = false,
				IsStickyHeader = false,
				ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
				ItemSpacing = new Thickness(0),
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
				SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100
			};
			list.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10));
			list.SetBinding(SfListView.ItemsSourceProperty, "SaleQuotation.SaleQuotationDetails");
			list.HeaderTemplate = new DataTemplate(CreateListHeader);

			var swipeBehavior = new EventToCommandBehavior
			{
				EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"]
			};
			swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
			swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
			list.Behaviors.Add(swipeBehavior);

			var tapBehavior = new EventToCommandBehavior
			{
				EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"]
			};
			tapBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SaleQuotationDetailCommand");
			tapBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
			list.Behaviors.Add(tapBehavior);

			var rightSwipe = new DataTemplate(CreateRightSwipeView);
			list.RightSwipeTemplate = rightSwipe;
			list.ItemTemplate = new DataTemplate(CreateItemView);
			list.FooterTemplate = new DataTemplate(CreateListFooter);

			layout.Children.Add(list);

			var popupView = new PopupView
			{
				AcceptButtonText = "Yes",
				AppearanceMode = AppearanceMode.TwoButton,
				DeclineButtonText = "No",
				HeaderHeight = 35,
				HeightRequest = 600,
				ShowCloseButton = false,
				WidthRequest = 500,
				HeaderTemplate = new DataTemplate(CreatePopupHeader),
				ContentTemplate = new DataTemplate(CreatePopupContent)
			};

			var popup = new SfPopupLayout
			{
				PopupView = popupView
			};
			layout.Children.Add(popup);

			SaleQuotationForm = this;
			listView = list;
			RightSwipeTemplate = rightSwipe;
			Confirmation = popup;

			Content = layout;
		}
    }
}
