/*
 * Builds a data template for rows showing a red delete button: a padded grid holds a bordered
 * frame whose tappable red area centers a 28-unit delete icon. Tapping it runs the DeleteCommand
 * found on listView's binding context.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class VendorPaymentFormView : ContentPage
	{
		private DataTemplate CreateDeleteSwipeTemplate()
		{
			// The factory lambda runs for each realized row, so every row gets its own controls
			// and tap recognizer.
			return new DataTemplate(() =>
			{
				var container = new Grid
				{
					Margin = new Thickness(1),
					Padding = new Thickness(2)
				};

				var frame = new Frame
				{
					StyleId = "frame",
					Margin = new Thickness(1),
					Padding = new Thickness(1),
					CornerRadius = 2f,
					HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
					BorderColor = Color.White
				};
				// One-way binding lets the row item's IsEnabled value enable or disable the frame
				// without writing back.
				frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));

				var deleteArea = new Grid
				{
					Padding = new Thickness(10, 10, 10, 10),
					BackgroundColor = Color.FromHex("#DC595F"),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};

				var tap = new TapGestureRecognizer();
				// The command is read from listView's binding context rather than the row's, whose
				// context is the item.
				tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
				// Binding path "." with listView as source passes listView itself as the
				// parameter, not the tapped item.
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
				deleteArea.GestureRecognizers.Add(tap);

				var iconGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};

				var deleteImage = new Image
				{
					BackgroundColor = Color.Transparent,
					HeightRequest = 28,
					WidthRequest = 28,
					Source = ImageSource.FromFile("Delete.png")
				};
				Grid.SetRow(deleteImage, 0);
				Grid.SetColumn(deleteImage, 0);

				iconGrid.Children.Add(deleteImage);
				deleteArea.Children.Add(iconGrid);
				frame.Content = deleteArea;
				container.Children.Add(frame);
				return container;
			});
		}
	}
}
