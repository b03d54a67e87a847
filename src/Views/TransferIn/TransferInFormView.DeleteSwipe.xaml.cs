/*
 * Builds the template for the delete view revealed when a list row is swiped: a framed red panel
 * with a centred trash icon, whose tap runs DeleteCommand from listView's binding context.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;
using Syncfusion.XForms.Buttons;
using Acr.UserDialogs;

namespace LorroTix.Views.TransferIn
{
	public partial class TransferInFormView : ContentPage
	{
		private DataTemplate CreateDeleteSwipeTemplate()
		{
			// The factory runs for each templated row, so every row gets its own container, frame
			// and tap recognizer rather than shared instances.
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
					OutlineColor = Color.White
				};
				// Bound to the row's own IsEnabled, so a disabled item also disables the frame and
				// the panel.
				frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

				var deletePanel = new Grid
				{
					Padding = new Thickness(10, 10, 10, 10),
					BackgroundColor = Color.FromRgb(220, 89, 95),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};
				deletePanel.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

				var deleteTap = new TapGestureRecognizer();
				// Both bindings use listView as source, so the command comes from the list's
				// binding context, not the swiped item, and the parameter is listView itself, not
				// the row.
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
				deletePanel.GestureRecognizers.Add(deleteTap);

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
				deletePanel.Children.Add(iconGrid);
				frame.Content = deletePanel;
				container.Children.Add(frame);

				return container;
			});
		}
	}
}
