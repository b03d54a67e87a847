/*
 * Builds a Xamarin.Forms item template that shows each bound item as one horizontal row, with its
 * Name on the left and its Code right-aligned beside it.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class PurchaseOrderDetailFormView : ContentPage
	{
		private DataTemplate CreateNameCodeItemTemplate()
		{
			// The factory runs once for each item shown, so every row gets its own layout and
			// labels, bound to that item.
			return new DataTemplate(() =>
			{
				var itemLayout = new StackLayout
				{
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal
				};

				var nameLabel = new Label
				{
					Margin = new Thickness(10, 0, 0, 0),
					FontSize = 18,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500
				};
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				itemLayout.Children.Add(nameLabel);

				// Both labels request a width of 500, so on narrow screens the row may not fit
				// them both.
				var codeLabel = new Label
				{
					Margin = new Thickness(0, 0, 10, 0),
					FontSize = 14,
					HorizontalTextAlignment = TextAlignment.End,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500
				};
				codeLabel.SetBinding(Label.TextProperty, new Binding("Code"));
				itemLayout.Children.Add(codeLabel);

				return itemLayout;
			});
		}
	}
}
