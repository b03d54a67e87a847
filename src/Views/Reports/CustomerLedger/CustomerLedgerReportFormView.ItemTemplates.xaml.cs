/*
 * Builds two item templates that each render a data item as a horizontal row holding one black
 * label showing the item's Name.
 */
using Xamarin.Forms;

namespace LorroTix.Views.Reports.CustomerLedger {
	public partial class CustomerLedgerReportFormView : Xamarin.Forms.ContentPage {
		private static DataTemplate CreateFirstNameItemTemplate() {
			// The factory lambda runs once for each item view created, so every row gets its own
			// label and layout instead of sharing one instance.
			return new DataTemplate(() => {
				var nameLabel = new Label {
					Margin = new Thickness(10, 0, 0, 0),
					FontSize = 18,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500
				};
				// This path is resolved against each item's binding context, so items need a Name
				// property.
				nameLabel.SetBinding(Label.TextProperty, "Name");

				return new StackLayout {
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal,
					Children = { nameLabel }
				};
			});
		}

		private static DataTemplate CreateSecondNameItemTemplate() {
			// Builds the same row layout and binding as the first template.
			return new DataTemplate(() => {
				var nameLabel = new Label {
					Margin = new Thickness(10, 0, 0, 0),
					FontSize = 18,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");

				return new StackLayout {
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal,
					Children = { nameLabel }
				};
			});
		}
	}
}
