/*
 * Builds the delete view shown when a list row is swiped. A padded grid holds a framed red grid
 * with a centered 28-unit delete icon, and tapping the red grid runs the list view's
 * DeleteCommand.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class SaleInvoiceFormView : ContentPage
	{
		private View LoadDeleteItemTemplate()
		{
			var outerGrid = new Grid
			{
				Margin = new Thickness(1d),
				Padding = new Thickness(2d)
			};

			// The frame draws a shadow only on Android and UWP.
			var frame = new Frame
			{
				StyleId = "frame",
				Margin = new Thickness(1d),
				Padding = new Thickness(1d),
				CornerRadius = 2f,
				HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
				OutlineColor = Color.White
			};

			var deleteGrid = new Grid
			{
				Padding = new Thickness(10d, 10d, 10d, 10d),
				BackgroundColor = Color.FromHex("#DC595F"),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			// This binding has no source, so it reads IsEnabled from the row's own binding
			// context, and the red grid is enabled or disabled with it.
			deleteGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));

			var deleteTap = new TapGestureRecognizer();
			// Both bindings use listView as their source, so the command and its parameter come
			// from the list's BindingContext rather than from the row's.
			deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
			deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: listView));
			deleteGrid.GestureRecognizers.Add(deleteTap);

			var iconGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			var deleteImage = new Image
			{
				BackgroundColor = Color.Transparent,
				HeightRequest = 28d,
				WidthRequest = 28d,
				Source = "Delete.png"
			};
			Grid.SetRow(deleteImage, 0);
			Grid.SetColumn(deleteImage, 0);

			iconGrid.Children.Add(deleteImage);
			deleteGrid.Children.Add(iconGrid);
			frame.Content = deleteGrid;
			outerGrid.Children.Add(frame);
			return outerGrid;
		}
	}
}
