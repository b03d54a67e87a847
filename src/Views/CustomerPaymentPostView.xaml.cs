/*
 * Sets up the code-behind for a payment page. After the XAML tree loads, the constructor gives the
 * payment list and the attachment list their item templates and gives the payment list a
 * swipe-to-delete template. It then adds toolbar items that depend on the platform. Each toolbar
 * item binds its command and visibility to properties named on the object NameEntry returns, so
 * that object decides which actions show and what they do. On iOS one icon opens an action sheet,
 * on Android each action is its own overflow-menu entry, and other platforms get no toolbar items.
 */
using LorroTix.Controls;
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class CustomerPaymentPostView : ContentPage
	{
		public object NameEntry { get; }

		public CustomerPaymentPostView()
		{
			// InitializeComponent must run first because it creates the XAML-named controls
			// attachmentListView and listView, which the next lines give templates to.
			InitializeComponent();
			attachmentListView.ItemTemplate = CreateAttachmentItemTemplate();
			listView.RightSwipeTemplate = CreateDeleteSwipeTemplate();
			listView.ItemTemplate = CreatePaymentItemTemplate();
			var menu = new BindableToolbarItem();
			var saveClose = new BindableToolbarItem();
			var saveNew = new BindableToolbarItem();
			var saveContinueEdit = new BindableToolbarItem();
			var approve = new BindableToolbarItem();
			var pending = new BindableToolbarItem();
			var markasapproved = new BindableToolbarItem();
			var revise = new BindableToolbarItem();
			var openRevise = new BindableToolbarItem();
			var markAsVoid = new BindableToolbarItem();
			var donwloadPDF = new BindableToolbarItem();
			var sendMail = new BindableToolbarItem();
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					// NameEntry is read once here, so the binding keeps whatever object it
					// returned while the constructor ran; later changes to what it returns are not
					// seen.
					menu.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
					menu.IsVisible = true;
					menu.IconImageSource = "toolbar.png";
					menu.Order = ToolbarItemOrder.Primary;
					ToolbarItems.Add(menu);
					break;
				case Device.Android:
					// The four save entries all call SaveCommand and differ only in the constant
					// string they pass, such as "SaveAndClose". A binding with a Source and no
					// Path yields the source itself.
					saveClose.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
					saveClose.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndClose" });
					// All four save entries bind to ShowSaveButton, so they appear or hide
					// together.
					saveClose.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					saveClose.Order = ToolbarItemOrder.Secondary;
					saveClose.Text = "Save And Close";
					ToolbarItems.Add(saveClose);

					saveNew.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
					saveNew.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndNew" });
					saveNew.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					saveNew.Order = ToolbarItemOrder.Secondary;
					saveNew.Text = "Save And New";
					ToolbarItems.Add(saveNew);

					saveContinueEdit.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
					saveContinueEdit.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndContinue" });
					saveContinueEdit.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					saveContinueEdit.Order = ToolbarItemOrder.Secondary;
					saveContinueEdit.Text = "Save And Continue Edit";
					ToolbarItems.Add(saveContinueEdit);

					approve.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
					approve.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndApprove" });
					approve.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
					approve.Order = ToolbarItemOrder.Secondary;
					approve.Text = "Save And Approve";
					ToolbarItems.Add(approve);

					// Pending and Approve call their own commands with no parameter, and each has
					// its own visibility flag.
					pending.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsPendingCommand" });
					pending.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowPendingOptionButton" });
					pending.Order = ToolbarItemOrder.Secondary;
					pending.Text = "Pending";
					ToolbarItems.Add(pending);

					markasapproved.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsApprovedCommand" });
					markasapproved.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowOptionButton" });
					markasapproved.Order = ToolbarItemOrder.Secondary;
					markasapproved.Text = "Approve";
					ToolbarItems.Add(markasapproved);

					// This Revise entry goes through SaveCommand with the parameter "Revise". The
					// second Revise entry below calls OpenReviseCommand and is shown by
					// ShowAfterApprovedButton instead of ShowReviseButton, even though both show
					// the same text.
					revise.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
					revise.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "Revise" });
					revise.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowReviseButton" });
					revise.Order = ToolbarItemOrder.Secondary;
					revise.Text = "Revise";
					ToolbarItems.Add(revise);

					openRevise.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "OpenReviseCommand" });
					openRevise.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
					openRevise.Order = ToolbarItemOrder.Secondary;
					openRevise.Text = "Revise";
					ToolbarItems.Add(openRevise);

					markAsVoid.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsVoidCommand" });
					// This entry shares ShowAfterApprovedButton with openRevise, so Void and that
					// Revise entry toggle together.
					markAsVoid.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
					markAsVoid.Order = ToolbarItemOrder.Secondary;
					markAsVoid.Text = "Void";
					ToolbarItems.Add(markAsVoid);

					donwloadPDF.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
					// Download PDF and Send both bind to ShowCopyPrintButton, so they are shown or
					// hidden as a pair.
					donwloadPDF.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
					donwloadPDF.Order = ToolbarItemOrder.Secondary;
					donwloadPDF.Text = "Download PDF";
					ToolbarItems.Add(donwloadPDF);

					sendMail.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
					sendMail.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
					sendMail.Order = ToolbarItemOrder.Secondary;
					sendMail.Text = "Send";
					ToolbarItems.Add(sendMail);
					break;
			}
		}

		/// <summary>
		/// Builds the right-swipe content for each payment row. It is a red, padded grid holding a
		/// centered 28x28 delete icon, wrapped in a thin frame and then in an outer grid with a
		/// margin.
		/// </summary>
		DataTemplate CreateDeleteSwipeTemplate()
		{
			return new DataTemplate(() =>
			{
				var deleteImage = new Image
				{
					BackgroundColor = Color.Transparent,
					HeightRequest = 28,
					WidthRequest = 28,
					Source = "Delete.png"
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
				// The command and its parameter come from the list view, not from the row. The
				// command is DeleteCommand on listView's BindingContext, and the "." path passes
				// the listView object itself as the parameter.
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

				var deleteGrid = new Grid
				{
					Padding = new Thickness(10, 10, 10, 10),
					BackgroundColor = Color.FromRgb(220, 89, 95),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};
				// The tap recognizer sits on the whole red grid, so a tap anywhere in it fires
				// delete, not only a tap on the icon.
				deleteGrid.GestureRecognizers.Add(deleteTap);
				deleteGrid.Children.Add(imageGrid);

				var frame = new Frame
				{
					Margin = new Thickness(1),
					Padding = new Thickness(1),
					CornerRadius = 2f,
					OutlineColor = Color.White,
					Content = deleteGrid
				};
				// Android and UWP get a shadow and iOS and macOS get none; any other platform
				// keeps the Frame's default.
				switch ( Device.RuntimePlatform )
				{
					case Device.Android:
					case Device.UWP:
						frame.HasShadow = true;
						break;
					case Device.iOS:
					case Device.macOS:
						frame.HasShadow = false;
						break;
				}
				// No source is set, so IsEnabled is read from the frame's inherited
				// BindingContext, the swiped row's item. The binding is one-way, so the frame
				// never writes the value back.
				frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));

				var grid = new Grid
				{
					Margin = new Thickness(1),
					Padding = new Thickness(2)
				};
				grid.Children.Add(frame);
				return grid;
			});
		}
	}
}
