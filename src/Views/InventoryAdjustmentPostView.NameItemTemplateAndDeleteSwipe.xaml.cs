/*
 * Builds two list item views in code: a horizontal row with a label bound to each item's Name, and
 * a red delete panel with a centred icon whose tap runs a command taken from the page's listView.
 * The name template uses no page state. The delete template reads the listView field, so it must
 * be built after that field is set.
 */
using System.Net.Http;

using Acr.UserDialogs;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using Syncfusion.ListView.XForms;

using LorroTix.Models;
using LorroTix.Services;
namespace LorroTix.Views
{
	/// <summary>
	/// Interaction logic for InventoryAdjustmentPostView.xaml
	/// </summary>
	public partial class InventoryAdjustmentPostView : ContentPage
	{
		private static View CreateItemNameTemplate()
		{
			var nameLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 500
			};
			// Bound by path, so the text follows whatever binding context each row receives.
			nameLabel.SetBinding(Label.TextProperty, "Name");

			return new StackLayout
			{
				Padding = new Thickness(2, 0, 0, 2),
				Orientation = StackOrientation.Horizontal,
				Children = { nameLabel }
			};
		}

		private View CreateDeleteItemTemplate()
		{
			var deleteImage = new Image
			{
				BackgroundColor = Color.Transparent,
				HeightRequest = 28,
				WidthRequest = 28,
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
			// The command is read from the listView's BindingContext, not from the row's item, and
			// the parameter passed is the listView itself.
			deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
			deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

			var deleteGrid = new Grid
			{
				Padding = new Thickness(10, 10, 10, 10),
				BackgroundColor = Color.FromRgb(220, 89, 95),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			// Two-way, so a change to the panel's enabled state is written back to the bound
			// IsEnabled.
			deleteGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
			deleteGrid.GestureRecognizers.Add(deleteTap);
			deleteGrid.Children.Add(imageGrid);

			var frame = new Frame
			{
				StyleId = "frame",
				Margin = new Thickness(1),
				Padding = new Thickness(1),
				CornerRadius = 2,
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
		}
	}
}
