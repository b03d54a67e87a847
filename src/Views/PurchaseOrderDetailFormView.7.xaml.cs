/*
 * Builds a tappable sort button as a nested view tree and returns it as an object: an outer grid
 * holds a white-outlined frame, which wraps a blue grid centring a 28-pixel icon. Tapping the blue
 * grid runs a command taken from purchaseTaxesListView's BindingContext, while the icon's source
 * follows whatever BindingContext the tree inherits.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class PurchaseOrderDetailFormView : ContentPage
	{
		private object LoadPurchaseTaxSortTemplate()
		{
			var B9_Grid = new Grid
			{
				Margin = new Thickness(1),
				Padding = new Thickness(2)
			};

			var B8_Frame_selectionFrame = new Frame
			{
				StyleId = "frame",
				Margin = new Thickness(1, 10, 1, 1),
				Padding = new Thickness(1),
				CornerRadius = 2F,
				HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
				OutlineColor = Color.White
			};

			var B7_Grid_frameLay = new Grid
			{
				Padding = new Thickness(10, 10, 10, 10),
				BackgroundColor = Color.FromRgba(0, 158, 218, 255),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};

			var B3_Frame_gestureRecognizer = new TapGestureRecognizer();
			// Binding through purchaseTaxesListView's BindingContext finds PurchaseTaxSortCommand
			// even when the button's own inherited context is different.
			B3_Frame_gestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
				new Binding("BindingContext.PurchaseTaxSortCommand", source: purchaseTaxesListView));
			// The "." path passes purchaseTaxesListView itself as the command parameter.
			B3_Frame_gestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty,
				new Binding(".", source: purchaseTaxesListView));
			B7_Grid_frameLay.GestureRecognizers.Add(B3_Frame_gestureRecognizer);

			var B6_Grid_StackLayout = new Grid
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			var B5_Image_sortBy = new Image
			{
				BackgroundColor = Color.Transparent,
				HeightRequest = 28,
				WidthRequest = 28
			};
			Grid.SetRow(B5_Image_sortBy, 0);
			Grid.SetColumn(B5_Image_sortBy, 0);
			// With no source given, SortIcon resolves against the image's inherited
			// BindingContext.
			B5_Image_sortBy.SetBinding(Image.SourceProperty, new Binding("SortIcon"));

			B6_Grid_StackLayout.Children.Add(B5_Image_sortBy);
			B7_Grid_frameLay.Children.Add(B6_Grid_StackLayout);
			B8_Frame_selectionFrame.Content = B7_Grid_frameLay;
			B9_Grid.Children.Add(B8_Frame_selectionFrame);
			return B9_Grid;
		}
	}
}
