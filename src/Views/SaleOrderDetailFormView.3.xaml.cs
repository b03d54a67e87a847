/*
 * Builds a red, tappable panel with a delete icon inside a framed, padded grid; tapping it runs
 * the DeleteCommand on listView's binding context.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class SaleOrderDetailFormView : ContentPage
	{
		private View LoadDeleteItemTemplate()
		{
			var frame = new Frame
			{
				StyleId = "frame",
				Margin = new Thickness(0d),
				Padding = new Thickness(0d),
				CornerRadius = 2f,
				HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
				OutlineColor = Color.White
			};

			var deleteGrid = new Grid
			{
				Padding = new Thickness(2d, 2d, 2d, 2d),
				BackgroundColor = new Color(0.8627451062202454, 0.3490196168422699, 0.37254902720451355, 1d),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};

			var tapGesture = new TapGestureRecognizer();
			// The path is resolved against listView itself, so the command comes from listView's
			// BindingContext, not from whatever this view is bound to.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
			// Binding "." with listView as the source passes the listView object itself as the
			// command parameter.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
			// Attaching the recognizer to deleteGrid means a tap anywhere on the red area, icon
			// included, fires the command.
			deleteGrid.GestureRecognizers.Add(tapGesture);

			var iconGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			var deleteImage = new Image
			{
				BackgroundColor = Color.Transparent,
				Source = ImageSource.FromFile("Delete.png")
			};
			Grid.SetRow(deleteImage, 0);
			Grid.SetColumn(deleteImage, 0);

			iconGrid.Children.Add(deleteImage);
			deleteGrid.Children.Add(iconGrid);
			frame.Content = deleteGrid;

			var rootGrid = new Grid
			{
				Margin = new Thickness(1d),
				Padding = new Thickness(2d)
			};
			rootGrid.Children.Add(frame);
			return rootGrid;
		}
	}
}
