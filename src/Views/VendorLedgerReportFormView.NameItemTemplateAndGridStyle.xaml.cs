/*
 * Supplies a list-row template that shows each item's Name in one fixed-width black label, and a
 * data grid style that paints alternating rows light gray.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Syncfusion.SfAutoComplete.XForms;
using Acr.UserDialogs;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Models;
using LorroTix.ViewModels;
using LorroTix.Services;

namespace LorroTix.Views
{
	public partial class VendorLedgerReportFormView : ContentPage
	{
		private static DataTemplate CreateNameItemTemplate()
		{
			// The factory runs once per displayed item, so each row gets its own label and layout.
			return new DataTemplate(() =>
			{
				var nameLabel = new Label
				{
					Margin = new Thickness(10, 0, 0, 0),
					FontSize = 18,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500
				};
				// Binds by path at runtime; an item without a Name property shows an empty label.
				nameLabel.SetBinding(Label.TextProperty, "Name");

				var itemLayout = new StackLayout
				{
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal
				};
				itemLayout.Children.Add(nameLabel);
				return itemLayout;
			});
		}
	}

	public class CustomsStyle : DataGridStyle
	{
		public CustomsStyle()
			:
		base()
		{
		}

		/// <summary>
		/// Every alternate row uses light gray instead of the base style's color.
		/// </summary>
		public override Color GetAlternatingRowBackgroundColor()
		{
			return Color.LightGray;
		}
	}
}
