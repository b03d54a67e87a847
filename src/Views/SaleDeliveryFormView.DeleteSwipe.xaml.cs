/*
 * Builds, in code, the view for a list item's delete action: a padded outer grid holds a
 * white-outlined frame, whose red grid shows a centered 28×28 delete icon and runs DeleteCommand
 * when tapped.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class SaleDeliveryFormView : ContentPage
	{
		private object LoadDeleteItemTemplate()
		{
			Grid itemGrid = new Grid
			{
				Margin = new Thickness(1),
				Padding = new Thickness(2)
			};

			Frame frame = new Frame
			{
				StyleId = "frame",
				Margin = new Thickness(1),
				Padding = new Thickness(1),
				CornerRadius = 2f
			};
			// Shadows are switched on only for Android and UWP and off for iOS and macOS; any
			// other platform keeps the Frame default.
			if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP)
			{
				frame.HasShadow = true;
			}
			else if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.macOS)
			{
				frame.HasShadow = false;
			}
			// IsEnabled is read one-way from the item's own binding context, so the item's state
			// can grey out the frame.
			frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));
			frame.OutlineColor = Color.White;

			Grid deleteGrid = new Grid
			{
				Padding = new Thickness(10, 10, 10, 10),
				BackgroundColor = Color.FromRgb(220, 89, 95),
				HorizontalOptions = LayoutOptions.Fill
			};
			deleteGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));
			deleteGrid.VerticalOptions = LayoutOptions.Fill;

			TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
			// The path is resolved against listView, not the item, so the command comes from the
			// list's binding context.
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
			// "." with source listView makes the command parameter the listView object itself.
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
			deleteGrid.GestureRecognizers.Add(tapGestureRecognizer);

			Grid iconGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			Image deleteImage = new Image
			{
				BackgroundColor = Color.Transparent,
				HeightRequest = 28,
				Source = ImageSource.FromFile("Delete.png"),
				WidthRequest = 28
			};
			// iconGrid defines no rows or columns, so cell 0,0 is its single default cell.
			Grid.SetRow(deleteImage, 0);
			Grid.SetColumn(deleteImage, 0);

			iconGrid.Children.Add(deleteImage);
			deleteGrid.Children.Add(iconGrid);
			frame.Content = deleteGrid;
			itemGrid.Children.Add(frame);
			return itemGrid;
		}
	}
}
