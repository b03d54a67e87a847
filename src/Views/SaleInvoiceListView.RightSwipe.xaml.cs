/*
 * Builds the template shown behind a sale invoice row when it is swiped right: a red delete cell
 * and a green payment-reminder cell side by side. Both taps bind to commands on the list view's
 * BindingContext, so the page's view model carries out the actions.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class SaleInvoiceListView : ContentPage
    {
		private DataTemplate CreateRightSwipeTemplate()
		{
			// The factory runs for each swiped row, so each row gets fresh controls that share the
			// captured listView.
			return new DataTemplate(() =>
			{
				var deleteImage = new Image
				{
					BackgroundColor = Color.Transparent,
					HeightRequest = 28d,
					WidthRequest = 28d,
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
				// The source is listView, not the row, so the path starts from the list's
				// BindingContext; the parameter below is the listView itself, not the swiped item.
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

				var deleteGrid = new Grid
				{
					Padding = new Thickness(10d, 10d, 10d, 10d),
					BackgroundColor = Color.FromRgb(220, 89, 95),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};
				deleteGrid.GestureRecognizers.Add(deleteTap);
				deleteGrid.Children.Add(imageGrid);

				// The shadow is on only for Android and UWP, and off on every other platform.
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
				// No CommandParameter is bound here, so this command receives null.
				reminderTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PaymentReminderCommand", source: listView));
				var reminder = new Label { Text = "Payment Reminder", TextColor = Color.White, BackgroundColor = Color.FromHex("#40DCB2"), HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
				reminder.GestureRecognizers.Add(reminderTap);
				// Column 1, row 0 places it beside the delete frame, which took the default column
				// 0.
				rootGrid.Children.Add(new Frame { Margin = new Thickness(1d), Padding = new Thickness(1d), CornerRadius = 2f, OutlineColor = Color.White, Content = reminder }, 1, 0);

				return rootGrid;
			});
		}
	}
}
