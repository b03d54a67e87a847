/*
 * Builds the view shown behind a swiped row: a 28-unit delete icon centered on a red panel, framed
 * inside an outer grid, whose tap runs the delete command from the list's binding context.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class SaleOrderFormView : ContentPage
	{
		Grid LoadDeleteTemplate()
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
			// The command is resolved from the list view's BindingContext rather than the row's
			// item, and follows that context if it changes.
			deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
			// Path "." with listView as source passes the list view object itself as the command
			// parameter.
			deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

			var deleteGrid = new Grid
			{
				Padding = new Thickness(10, 10, 10, 10),
				BackgroundColor = Color.FromHex("#DC595F"),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			// The tap is attached to the whole red panel, so a tap anywhere on it runs the
			// command, not only a tap on the icon.
			deleteGrid.GestureRecognizers.Add(deleteTap);
			deleteGrid.Children.Add(imageGrid);

			var frame = new Frame
			{
				Margin = new Thickness(1),
				Padding = new Thickness(1),
				CornerRadius = 2,
				HasShadow = Device.RuntimePlatform != Device.iOS && Device.RuntimePlatform != Device.macOS,
				OutlineColor = Color.White,
				Content = deleteGrid
			};

			var rootGrid = new Grid
			{
				Margin = new Thickness(1),
				Padding = new Thickness(2)
			};
			rootGrid.Children.Add(frame);
			return rootGrid;
		}
	}
}
