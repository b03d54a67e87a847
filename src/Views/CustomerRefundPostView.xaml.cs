using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration;
using Syncfusion.ListView.XForms;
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
        public object NameEntry { get; }
        public CustomerRefundPostView()
        {
            // Loads the XAML first, so any toolbar items declared in the markup come before the
            // ones added below.
            InitializeComponent();

            // Only iOS and Android get toolbar items. On any other platform the page has no save
            // or status actions.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    var saveMoreOptonBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        IconImageSource = "toolbar.png"
                    };
                    // Every action goes through one action sheet command on iOS, so the per-state
                    // visibility flags used on Android are not bound here.
                    saveMoreOptonBtn.SetBinding(ToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                    // This is set directly instead of bound, so the iOS button is always shown
                    // whatever the refund's state.
                    saveMoreOptonBtn.IsVisible = true;
                    this.ToolbarItems.Add(saveMoreOptonBtn);
                    break;
                case Device.Android:
                    // Secondary items go in the Android overflow menu. They appear in the order
                    // they are added.
                    var saveAndCloseBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Save And Close"
                    };
                    // A Binding with a Source and no Path yields the source itself. The four save
                    // items share SaveCommand and differ only in this SaveType name string, so
                    // renaming an enum member changes what the command receives.
                    saveAndCloseBtn.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = SaveType.SaveAndClose.ToString() });
                    saveAndCloseBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    // Path names are plain strings and are not checked at compile time. A renamed
                    // view-model property leaves the binding silently unresolved.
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
                    // Pending and Approve pass no CommandParameter.
                    pendingBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsPendingCommand" });
                    pendingBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowPendingOptionButton" });
                    this.ToolbarItems.Add(pendingBtn);

                    var ApproveBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Approve"
                    };
                    ApproveBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsApprovedCommand" });
                    ApproveBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowOptionButton" });
                    this.ToolbarItems.Add(ApproveBtn);

                    var reviseBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Revise"
                    };
                    // This "Revise" saves with the Revise SaveType and follows ShowReviseButton.
                    // The next item has the same label but runs OpenReviseCommand under
                    // ShowAfterApprovedButton, so both appear if both flags are true.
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
                    // Shares its flag with the post-approval Revise, so the two always show or
                    // hide together.
                    voidBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
                    this.ToolbarItems.Add(voidBtn);

                    var pdfBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Download PDF"
                    };
                    pdfBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                    // PDF and Send share ShowCopyPrintButton and always toggle as a pair.
                    pdfBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    this.ToolbarItems.Add(pdfBtn);
                    
                    var sendBtn = new Controls.BindableToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = "Send"
                    };
                    sendBtn.SetBinding(Controls.BindableToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                    sendBtn.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    this.ToolbarItems.Add(sendBtn);
                    break;
            }
        }

		private CustomerRefundPostView CustomerRefundForm;

		private SfListView listView;

		private DataTemplate RightSwipeTemplate;

		/// <summary>
		/// Builds the page in code. Every binding resolves against the BindingContext, which must
		/// expose PageTitle, SwipeCommand, CustomerRefundDetailCommand and
		/// CustomerRefund.CustomerRefundDetails.
		/// </summary>
		private void InitializeComponent()
		{
			CustomerRefundForm = this;

			NavigationPage.SetBackButtonTitle(this, "Back");
			SetBinding(TitleProperty, new Binding("PageTitle"));

			listView = new SfListView
			{
				Padding = new Thickness(10, 10, 10, 10),
				AllowSwiping = true,
				AutoFitMode = AutoFitMode.DynamicHeight,
				FocusBorderThickness = new Thickness(0),
				IsScrollBarVisible = false,
				IsStickyHeader = false,
				ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110d : 100d,
				ItemSpacing = new Thickness(0),
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				Style = (Style)Application.Current.Resources["SfListView"],
				SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100d : 200d,
				SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50d : 100d,
			};
			listView.SetBinding(SfListView.ItemsSourceProperty, new Binding("CustomerRefund.CustomerRefundDetails"));

			listView.HeaderTemplate = new DataTemplate(LoadHeaderTemplate);

			var swipeBehavior = new EventToCommandBehavior();
			swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("SwipeCommand"));
			swipeBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
			swipeBehavior.EventName = "Swiping";
			listView.Behaviors.Add(swipeBehavior);

			var itemTappedBehavior = new EventToCommandBehavior();
			itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("CustomerRefundDetailCommand"));
			itemTappedBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
			itemTappedBehavior.EventName = "ItemTapped";
			listView.Behaviors.Add(itemTappedBehavior);

			RightSwipeTemplate = new DataTemplate(LoadRightSwipeTemplate);
			listView.RightSwipeTemplate = RightSwipeTemplate;

			listView.ItemTemplate = new DataTemplate(LoadItemTemplate);

			listView.FooterTemplate = new DataTemplate(LoadFooterTemplate);

			Content = listView;
		}
    }
}
