using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace LorroTix.Views
{
	// The Purchase List Invoice View will be in charge of displaying the list
	// of purchases.
	public partial class PurchaseInvoiceListView : ContentPage
	{
		// Builds the content shown when an item of listView is swiped to the
		// right: a red area with a delete icon that runs the list's
		// DeleteCommand, and the payment reminder.
		private DataTemplate CreateRightSwipeTemplate()
		{
			return new DataTemplate(() =>
			{
				var deleteTap = new TapGestureRecognizer();
				// Bound through listView rather than the swiped item, so the command comes from
				// the list's BindingContext, not from the invoice row.
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
				// The parameter is listView itself, not the swiped invoice.
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

				var deleteImage = new Image
				{
					BackgroundColor = Color.Transparent,
					HeightRequest = 28d,
					WidthRequest = 28d,
					Source = "Delete.png"
				};
				Grid.SetRow(deleteImage, 0);
				Grid.SetColumn(deleteImage, 0);

				// Centres the 28x28 icon while the outer grid fills the swipe area.
				var imageGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				imageGrid.Children.Add(deleteImage);

				var deleteGrid = new Grid
				{
					Padding = new Thickness(10d, 10d, 10d, 10d),
					BackgroundColor = Color.FromHex("#DC595F"),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};
				// Attached to the red grid so a tap anywhere on the swiped area runs the command,
				// not only on the icon.
				deleteGrid.GestureRecognizers.Add(deleteTap);
				deleteGrid.Children.Add(imageGrid);

				var frame = new Frame
				{
					StyleId = "frame",
					Margin = new Thickness(1d),
					Padding = new Thickness(1d),
					CornerRadius = 2f,
					HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
					OutlineColor = Color.White,
					Content = deleteGrid
				};

				var rootGrid = new Grid
				{
					Margin = new Thickness(1d),
					Padding = new Thickness(2d)
				};
				rootGrid.Children.Add(frame);

				// Beside the delete, the payment reminder of the swiped invoice (the list's
				// PaymentReminderCommand, which sends it for the row SwipeCommand kept).
				var reminderTap = new TapGestureRecognizer();
				reminderTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PaymentReminderCommand", source: listView));
				var reminder = new Label { Text = "Payment Reminder", TextColor = Color.White, BackgroundColor = Color.FromHex("#40DCB2"), HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
				reminder.GestureRecognizers.Add(reminderTap);
				rootGrid.Children.Add(new Frame { Margin = new Thickness(1d), Padding = new Thickness(1d), CornerRadius = 2f, OutlineColor = Color.White, Content = reminder }, 1, 0);

				return rootGrid;
			});
		}
	}
}
