/*
 * Builds the view revealed behind a swiped row: a padded grid holding a white-outlined frame whose
 * red area carries a centred 28-unit delete icon. Tapping the red area runs the delete command,
 * with bindings wired to listView so that they do not depend on the row's own data.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class SaleQuotationListView : ContentPage
	{
		private View CreateDeleteSwipeView ()
		{
			var container = new Grid {
				Margin = new Thickness (1),
				Padding = new Thickness (2)
			};

			var frame = new Frame {
				StyleId = "frame",
				Margin = new Thickness (1),
				Padding = new Thickness (1),
				CornerRadius = 2f,
				HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
				OutlineColor = Color.White
			};

			var deleteArea = new Grid {
				Padding = new Thickness (10, 10, 10, 10),
				BackgroundColor = Color.FromRgb (220, 89, 95),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};

			var deleteTap = new TapGestureRecognizer ();
			// The command is resolved from listView's BindingContext rather than the row's, so one
			// command serves every row.
			deleteTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.DeleteCommand", source: listView));
			// With an explicit source, the path "." yields listView itself as the command
			// parameter.
			deleteTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding (".", source: listView));
			deleteArea.GestureRecognizers.Add (deleteTap);

			var iconHolder = new Grid {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			var deleteIcon = new Image {
				BackgroundColor = Color.Transparent,
				HeightRequest = 28,
				Source = ImageSource.FromFile ("Delete.png"),
				WidthRequest = 28
			};
			Grid.SetRow (deleteIcon, 0);
			Grid.SetColumn (deleteIcon, 0);

			iconHolder.Children.Add (deleteIcon);
			deleteArea.Children.Add (iconHolder);
			frame.Content = deleteArea;
			container.Children.Add (frame);
			return container;
		}
	}
}
