/*
 * Builds a data template for a tappable sort header: the icon binds to the item's SortIcon, and a
 * tap runs the sort command found on the sale taxes list view's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	public partial class SaleQuotationDetailFormView : ContentPage
	{
		private DataTemplate CreateSaleTaxSortTemplate ()
		{
			// The lambda runs for each created cell, so no views or recognizers are shared between
			// cells.
			return new DataTemplate (() =>
			{
				var sortTapGesture = new TapGestureRecognizer ();
				// Sourcing from the list view resolves the command on its BindingContext, not on
				// the item.
				sortTapGesture.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.SaleTaxSortCommand", source: saleTaxesListView));
				// Path "." hands the list view itself to the command as its parameter.
				sortTapGesture.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding (".", source: saleTaxesListView));

				var sortIcon = new Image
				{
					BackgroundColor = Color.Transparent,
					HeightRequest = 28d,
					WidthRequest = 28d
				};
				Grid.SetRow (sortIcon, 0);
				Grid.SetColumn (sortIcon, 0);
				sortIcon.SetBinding (Image.SourceProperty, "SortIcon");

				var iconGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				iconGrid.Children.Add (sortIcon);

				var headerGrid = new Grid
				{
					Padding = new Thickness (10d, 10d, 10d, 10d),
					BackgroundColor = Color.FromHex ("#009EDA"),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};
				// Attached to the padded header, not the icon, so the whole blue area takes taps.
				headerGrid.GestureRecognizers.Add (sortTapGesture);
				headerGrid.Children.Add (iconGrid);

				var frame = new Frame
				{
					StyleId = "frame",
					Margin = new Thickness (1d, 10d, 1d, 1d),
					Padding = new Thickness (1d),
					CornerRadius = 2f,
					HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
					BorderColor = Color.White,
					Content = headerGrid
				};

				var rootGrid = new Grid
				{
					Margin = new Thickness (1d),
					Padding = new Thickness (2d)
				};
				rootGrid.Children.Add (frame);

				return rootGrid;
			});
		}
	}
}
