/*
 * Builds a list-item template for the sale taxes list: a white-bordered frame holding a red tile
 * with a centred 28x28 delete icon, which runs a delete command when tapped.
 */
using Xamarin.Forms;
using LorroTix.Models;
namespace LorroTix.Views
{
	public partial class SaleOrderDetailFormView : ContentPage
	{
		private DataTemplate CreateSaleTaxDeleteTemplate()
		{
			// The factory runs each time the template is instantiated, so every item gets its own
			// fresh view tree and tap recognizer.
			return new DataTemplate(() =>
			{
				var root = new Grid
				{
					Margin = new Thickness(1),
					Padding = new Thickness(2)
				};

				var frame = new Frame
				{
					StyleId = "frame",
					Margin = new Thickness(1, 10, 1, 1),
					Padding = new Thickness(1),
					CornerRadius = 2f,
					HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
					BorderColor = Color.White
				};

				var button = new Grid
				{
					Padding = new Thickness(10, 10, 10, 10),
					BackgroundColor = Color.FromRgb(220, 89, 95),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};

				var tap = new TapGestureRecognizer();
				// The command comes from the list view's BindingContext, not the item's, so rows
				// call the page-level delete command.
				tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SaleTaxDeleteCommand", source: saleTaxesListView));
				// Path "." on this source passes the list view itself as the parameter, not the
				// tapped item.
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: saleTaxesListView));
				button.GestureRecognizers.Add(tap);

				var iconHolder = new Grid
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};

				var icon = new Image
				{
					BackgroundColor = Color.Transparent,
					HeightRequest = 28,
					WidthRequest = 28,
					Source = ImageSource.FromFile("Delete.png")
				};
				Grid.SetRow(icon, 0);
				Grid.SetColumn(icon, 0);

				iconHolder.Children.Add(icon);
				button.Children.Add(iconHolder);
				frame.Content = button;
				root.Children.Add(frame);
				return root;
			});
		}
	}
}
