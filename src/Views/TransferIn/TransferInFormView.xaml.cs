/*
 * Builds the page for a transfer-in form: a swipeable, multi-select list of transfer lines with a
 * header, plus a two-button confirmation popup, all bound by path to the page's binding context.
 * The constructor first runs InitializeComponent, which creates the list and the popup layout held
 * in Confirmation. It then adds toolbar items whose commands and visibility bind to paths on the
 * object in NameEntry. On iOS one icon item opens an action sheet, on Android each action is its
 * own secondary menu item, and other platforms get no items. Several commands receive Confirmation
 * as a parameter, so the popup must exist before the toolbar is built.
 */
using System;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Behaviors;

namespace LorroTix.Views.TransferIn
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TransferInFormView : Xamarin.Forms.ContentPage
    {
		/// <summary>
		/// Reference to this page, assigned at the start of InitializeComponent.
		/// </summary>
		private TransferInFormView TransferInForm;
		/// <summary>
		/// Row list whose items come from TransferIn.TransferInDetails on the binding context;
		/// swipes and taps are forwarded as commands.
		/// </summary>
		private SfListView listView;
		/// <summary>
		/// Template revealed when a row is swiped, built by CreateDeleteSwipeTemplate and also
		/// assigned to listView.
		/// </summary>
		private DataTemplate RightSwipeTemplate;
		/// <summary>
		/// Popup layout handed to commands as their parameter so the command target can open the
		/// confirmation dialog.
		/// </summary>
		private SfPopupLayout Confirmation;

        /// <summary>
        /// Get-only property used as the Source of every Android command and visibility binding;
        /// each binding captures its value at the moment the binding is created.
        /// </summary>
        public object NameEntry
        {
            get;
        }

        public TransferInFormView()
        {
            // Must run first: it creates Confirmation, and the bindings below copy Confirmation as
            // a fixed Source when they are built, so moving this call later would bind them to
            // null.
            InitializeComponent();
            // Every item is created on all platforms, but only the items added to ToolbarItems in
            // the matching case ever appear.
            var ToolbarActionSheet = new Controls.BindableToolbarItem();
            var save_closeToolbaItem = new Controls.BindableToolbarItem();
            var save_newToolbaItem = new Controls.BindableToolbarItem();
            var save_continueToolbaItem = new Controls.BindableToolbarItem();
            var save_ApproveToolbaItem = new Controls.BindableToolbarItem();
            var PendingToolbaItem = new Controls.BindableToolbarItem();
            var ApproveToolbaItem = new Controls.BindableToolbarItem();
            var ReviseToolbaItem = new Controls.BindableToolbarItem();
            var ReviseAfterToolbaItem = new Controls.BindableToolbarItem();
            var VoidToolbaItem = new Controls.BindableToolbarItem();
            var PDFToolbaItem = new Controls.BindableToolbarItem();
            var SendToolbaItem = new Controls.BindableToolbarItem();
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.iOS:
                    {
                        // The single iOS item runs DisplayActionSheetCommand with the popup as its
                        // parameter, so the choices Android lists as menu items come from that one
                        // command instead.
                        ToolbarActionSheet.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                        ToolbarActionSheet.SetBinding(Xamarin.Forms.MenuItem.CommandParameterProperty, new Xamarin.Forms.Binding { Source = Confirmation });
                        ToolbarActionSheet.IsVisible = true;
                        ToolbarActionSheet.IconImageSource = "toolbar.png";
                        ToolbarActionSheet.Order = Xamarin.Forms.ToolbarItemOrder.Primary;
                        ToolbarItems.Add(ToolbarActionSheet);
                        break;
                    }
                case Xamarin.Forms.Device.Android:
                    {

                        save_closeToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "SaveCommand" });
                        // A Binding with a Source and no Path yields the source itself, so the
                        // parameter is the plain string "SaveAndClose"; the four save items share
                        // SaveCommand and differ only by this parameter.
                        save_closeToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandParameterProperty, new Xamarin.Forms.Binding { Source = "SaveAndClose" });
                        // All four save items bind to ShowSaveButton, so they appear and hide
                        // together.
                        save_closeToolbaItem.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "ShowSaveButton" });
                        save_closeToolbaItem.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
                        save_closeToolbaItem.Text = "Save And Close";
                        ToolbarItems.Add(save_closeToolbaItem);

                        save_newToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "SaveCommand" });
                        save_newToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandParameterProperty, new Xamarin.Forms.Binding { Source = "SaveAndNew" });
                        save_newToolbaItem.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "ShowSaveButton" });
                        save_newToolbaItem.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
                        save_newToolbaItem.Text = "Save And New";
                        ToolbarItems.Add(save_newToolbaItem);

                        save_continueToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "SaveCommand" });
                        save_continueToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandParameterProperty, new Xamarin.Forms.Binding { Source = "SaveAndContinue" });
                        save_continueToolbaItem.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "ShowSaveButton" });
                        save_continueToolbaItem.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
                        save_continueToolbaItem.Text = "Save And Continue Edit";
                        ToolbarItems.Add(save_continueToolbaItem);

                        save_ApproveToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "SaveCommand" });
                        // Save And Approve passes a tuple of mode and popup, letting SaveCommand
                        // tell the mode apart while still being able to show the confirmation.
                        var parameters = new Tuple<string, object>("SaveAndApprove", Confirmation);
                        save_ApproveToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandParameterProperty, new Xamarin.Forms.Binding { Source = parameters });
                        save_ApproveToolbaItem.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "ShowSaveButton" });
                        save_ApproveToolbaItem.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
                        save_ApproveToolbaItem.Text = "Save And Approve";
                        ToolbarItems.Add(save_ApproveToolbaItem);

                        PendingToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "MarkAsPendingCommand" });
                        PendingToolbaItem.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "ShowPendingOptionButton" });
                        PendingToolbaItem.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
                        PendingToolbaItem.Text = "Pending";
                        ToolbarItems.Add(PendingToolbaItem);

                        ApproveToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "MarkAsApprovedCommand" });
                        ApproveToolbaItem.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "ShowOptionButton" });
                        // Unlike the save items, Approve passes the popup alone rather than a
                        // tuple.
                        ApproveToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandParameterProperty, new Xamarin.Forms.Binding { Source = Confirmation });
                        ApproveToolbaItem.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
                        ApproveToolbaItem.Text = "Approve";
                        ToolbarItems.Add(ApproveToolbaItem);

                        ReviseToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "SaveCommand" });
                        // This Revise item goes through SaveCommand with a tuple; the second
                        // Revise item below uses OpenReviseCommand and a different visibility
                        // flag, so the two normally do not show at once.
                        var parameter = new Tuple<string, object>("Revise", Confirmation);
                        ReviseToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandParameterProperty, new Xamarin.Forms.Binding { Source = parameter });
                        ReviseToolbaItem.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "ShowReviseButton" });
                        ReviseToolbaItem.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
                        ReviseToolbaItem.Text = "Revise";
                        ToolbarItems.Add(ReviseToolbaItem);

                        ReviseAfterToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "OpenReviseCommand" });
                        // Revise-after and Void share ShowAfterApprovedButton and toggle together.
                        ReviseAfterToolbaItem.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
                        ReviseAfterToolbaItem.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
                        ReviseAfterToolbaItem.Text = "Revise";
                        ToolbarItems.Add(ReviseAfterToolbaItem);

                        VoidToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "MarkAsVoidCommand" });
                        VoidToolbaItem.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
                        VoidToolbaItem.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
                        VoidToolbaItem.Text = "Void";
                        ToolbarItems.Add(VoidToolbaItem);

                        PDFToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "PDFCommand" });
                        // Download PDF and Send share ShowCopyPrintButton and toggle together.
                        PDFToolbaItem.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                        PDFToolbaItem.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
                        PDFToolbaItem.Text = "Download PDF";
                        ToolbarItems.Add(PDFToolbaItem);

                        SendToolbaItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "SendCommand" });
                        SendToolbaItem.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Xamarin.Forms.Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                        SendToolbaItem.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
                        SendToolbaItem.Text = "Send";
                        ToolbarItems.Add(SendToolbaItem);


                        break;
                    }

                // Any other platform, such as a desktop target, gets no toolbar items.
                default:
                    {
                        break;
                    }
            }

        }

		/// <summary>
		/// Builds the whole view in code: title bound to PageTitle, a list with a header and row
		/// template, two event-to-command behaviors, and the confirmation popup layout added after
		/// the list in the same StackLayout. Sizes depend on the device idiom; on a tablet, for
		/// example, rows are 100 high, the swipe offset is 200 and a swipe must pass 100 to commit,
		/// while a phone uses 100 and 50 and a desktop gets 110-high rows. Both behaviors convert
		/// event args through the LocalSyncfusionListConverter application resource, which must
		/// exist or the cast fails at startup.
		/// </summary>
		private void InitializeComponent()
		{
			TransferInForm = this;

			this.SetBinding(TitleProperty, "PageTitle");
			NavigationPage.SetBackButtonTitle(this, "Back");

			var rootLayout = new StackLayout();

			listView = new SfListView
			{
				AllowSwiping = true,
				AutoFitMode = Syncfusion.ListView.XForms.AutoFitMode.DynamicHeight,
				FocusBorderThickness = new Thickness(0),
				IsScrollBarVisible = false,
				IsStickyHeader = false,
				ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
				ItemSpacing = new Thickness(0),
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
				SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100
			};
			listView.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10, 10, 10, 10));
			listView.SetBinding(SfListView.ItemsSourceProperty, "TransferIn.TransferInDetails");

			listView.HeaderTemplate = new DataTemplate(new TransferInTemplate().LoadDataTemplate);

			var swipeBehavior = new EventToCommandBehavior
			{
				EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"],
				EventName = "Swiping"
			};
			swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
			listView.Behaviors.Add(swipeBehavior);

			var tapBehavior = new EventToCommandBehavior
			{
				EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"],
				EventName = "ItemTapped"
			};
			tapBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "TransferInDetailCommand");
			listView.Behaviors.Add(tapBehavior);

			RightSwipeTemplate = CreateDeleteSwipeTemplate();
			listView.RightSwipeTemplate = RightSwipeTemplate;

			listView.ItemTemplate = new DataTemplate(new TransferLineTemplate().LoadDataTemplate);

			rootLayout.Children.Add(listView);

			var popupView = new PopupView
			{
				AcceptButtonText = "Allow",
				AppearanceMode = Syncfusion.XForms.PopupLayout.AppearanceMode.TwoButton,
				DeclineButtonText = "Deny",
				HeaderHeight = 35,
				HeightRequest = 600,
				ShowCloseButton = false,
				WidthRequest = 500
			};
			popupView.HeaderTemplate = CreatePopupHeaderTemplate();
			popupView.ContentTemplate = CreatePopupContentTemplate();

			Confirmation = new SfPopupLayout
			{
				PopupView = popupView
			};

			rootLayout.Children.Add(Confirmation);

			Content = rootLayout;
		}

		/// <summary>
		/// Builds the confirmation popup's title and text from the view model's
		/// ConfirmationPopupTitle and ConfirmationPopupContent.
		/// </summary>
		private static DataTemplate CreatePopupHeaderTemplate()
		{
			// A new label and layout are built each time the template is applied; word wrap keeps
			// long titles inside the popup width of 500.
			return new DataTemplate(() =>
			{
				var title = new Label { FontAttributes = FontAttributes.Bold, FontSize = 19, TextColor = Color.Black, HorizontalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.WordWrap };
				// The path has no explicit source, so it resolves against whatever binding context
				// the popup header content receives.
				title.SetBinding(Label.TextProperty, new Binding("ConfirmationPopupTitle"));
				return new StackLayout { Padding = new Thickness(20, 10, 0, 0), Children = { title } };
			});
		}

		/// <summary>
		/// Builds the popup body: a gray message on a white background whose text and visibility
		/// both come from binding paths.
		/// </summary>
		private static DataTemplate CreatePopupContentTemplate()
		{
			return new DataTemplate(() =>
			{
				var content = new Label { FontSize = 16, TextColor = Color.Gray, BackgroundColor = Color.White };
				content.SetBinding(Label.TextProperty, new Binding("ConfirmationPopupContent"));
				// Visibility is bound separately, so the popup can show only the title when
				// ShowConfirmationPopupContent is false.
				content.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowConfirmationPopupContent"));
				return new StackLayout { Padding = new Thickness(20, 10, 5, 5), BackgroundColor = Color.White, Children = { content } };
			});
		}
    }
}
