/*
 * Builds two item templates for the product form, each a horizontal row with one label bound to
 * the displayed item's Name or Description.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class ProductFormView : ContentPage
	{
		/// <summary>
		/// The factory runs once per displayed item, so each row gets its own layout and label.
		/// </summary>
		DataTemplate nameItemTemplate = new DataTemplate(() =>
		{
			StackLayout stackLayout = new StackLayout() { Padding = new Thickness(2, 0, 0, 2), Orientation = StackOrientation.Horizontal };
			Label theLabel = new Label() { Margin = new Thickness(10, 0, 0, 0) };
			theLabel.SetBinding(Label.TextProperty, new Binding("Name"));
			theLabel.VerticalOptions = LayoutOptions.Center;
			theLabel.WidthRequest    = 500;
			stackLayout.Children.Add(theLabel);
			return stackLayout;
		});

		/// <summary>
		/// Same layout as the name template; only the bound property path differs.
		/// </summary>
		DataTemplate descriptionItemTemplate = new DataTemplate(() =>
		{
			StackLayout stackLayout = new StackLayout() { Padding = new Thickness(2, 0, 0, 2), Orientation = StackOrientation.Horizontal };
			Label theLabel = new Label() { Margin = new Thickness(10, 0, 0, 0) };
			theLabel.SetBinding(Label.TextProperty, new Binding("Description"));
			theLabel.VerticalOptions = LayoutOptions.Center;
			theLabel.WidthRequest    = 500;
			stackLayout.Children.Add(theLabel);
			return stackLayout;
		});
	}
}
