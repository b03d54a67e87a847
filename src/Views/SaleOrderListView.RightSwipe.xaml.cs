/*
 * Builds the view shown behind a list item when it is swiped right: a red panel with a centered
 * delete icon, wrapped in a rounded frame inside an outer grid. Tapping the panel runs the delete
 * command found on the list view's binding context.
 */
using Xamarin.Forms;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using LorroTix;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.Views;

namespace LorroTix.Views
{
	public partial class SaleOrderListView : ContentPage
	{
		private View LoadRightSwipeTemplate()
		{
			var deleteImage = new Image
			{
				BackgroundColor = Color.Transparent,
				HeightRequest = 28d,
				WidthRequest = 28d,
				Source = ImageSource.FromFile("Delete.png")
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
			// Resolving the command through the list view's BindingContext picks up a new command
			// whenever that context changes.
			deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
			// The "." path with the list view as source passes the list view itself as the
			// parameter, not the swiped item.
			deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

			var deleteGrid = new Grid
			{
				Padding = new Thickness(10d, 10d, 10d, 10d),
				BackgroundColor = Color.FromHex("#DC595F"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Attaching the tap to the padded panel makes its whole red area, not only the icon,
			// respond to taps.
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
			return rootGrid;
		}
	}
}
