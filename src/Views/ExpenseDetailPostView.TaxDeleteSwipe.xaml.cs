/*
 * Builds a cell template for deleting an account tax: a framed grid holding a red tile with a
 * centred delete icon, where tapping the tile runs the delete command from the account taxes
 * list's binding context.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class ExpenseDetailPostView : ContentPage
	{
		private DataTemplate CreateAccountTaxDeleteTemplate()
		{
			// The factory runs for each cell created, so every row gets its own controls and tap
			// recognizer.
			return new DataTemplate(() =>
			{
				Grid rootGrid = new Grid
				{
					Margin = new Thickness(1),
					Padding = new Thickness(2)
				};

				// Shadow is enabled only on Android and UWP.
				Frame frame = new Frame
				{
					StyleId = "frame",
					Margin = new Thickness(1, 10, 1, 1),
					Padding = new Thickness(1),
					CornerRadius = 2f,
					HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
					OutlineColor = Color.White
				};

				Grid deleteGrid = new Grid
				{
					Padding = new Thickness(10, 10, 10, 10),
					BackgroundColor = Color.FromHex("#DC595F"),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};

				TapGestureRecognizer deleteTap = new TapGestureRecognizer();
				// Binding against the list view makes the command resolve on the list's binding
				// context, not on each tax item.
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.AccountTaxDeleteCommand", source: accountTaxesListView));
				// "." passes the list view itself as the parameter, not the tapped row's item.
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: accountTaxesListView));
				deleteGrid.GestureRecognizers.Add(deleteTap);

				Grid iconGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};

				Image deleteImage = new Image
				{
					BackgroundColor = Color.Transparent,
					HeightRequest = 28,
					WidthRequest = 28,
					Source = ImageSource.FromFile("Delete.png")
				};
				Grid.SetRow(deleteImage, 0);
				Grid.SetColumn(deleteImage, 0);

				iconGrid.Children.Add(deleteImage);
				deleteGrid.Children.Add(iconGrid);
				frame.Content = deleteGrid;
				rootGrid.Children.Add(frame);
				return rootGrid;
			});
		}
	}

}
