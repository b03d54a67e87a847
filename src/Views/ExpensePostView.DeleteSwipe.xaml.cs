/*
 * Builds the view a swipe on the list reveals: a delete icon centred in a coloured grid, framed
 * and padded, whose tap runs the list view's delete command. Each call of the factory creates new
 * controls.
 */
using Acr.UserDialogs;
using LorroTix.Behaviors;
using LorroTix.Constants;
using LorroTix.Models;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	public partial class ExpensePostView : ContentPage
	{
		private DataTemplate CreateDeleteTemplate()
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
				// The path resolves against listView, so the command comes from the list view's
				// binding context, not from the swiped row's item.
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
				// Path "." passes the listView object itself as the parameter.
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

				var deleteGrid = new Grid
				{
					Padding = new Thickness(10, 10, 10, 10),
					BackgroundColor = Color.FromHex("#DC595F"),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};
				// The gesture sits on the whole filled grid, so a tap anywhere in the coloured
				// area triggers deletion.
				deleteGrid.GestureRecognizers.Add(deleteTap);
				deleteGrid.Children.Add(imageGrid);

				// The frame draws a shadow only on Android and UWP.
				var frame = new Frame
				{
					StyleId = "frame",
					Margin = new Thickness(1),
					Padding = new Thickness(1),
					CornerRadius = 2f,
					HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
					OutlineColor = Color.White,
					Content = deleteGrid
				};

				var container = new Grid
				{
					Margin = new Thickness(1),
					Padding = new Thickness(2)
				};
				container.Children.Add(frame);
				return container;
			});
		}
	}
}
