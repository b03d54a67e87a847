/*
 * Builds a list-item template that shows each bound item's Name in a horizontal row, plus a data
 * grid style that paints alternating rows light gray.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;

namespace LorroTix.Views
{
	public partial class ExpenseDetailReportFormView : ContentPage
	{
		private DataTemplate CreateNameItemTemplate()
		{
			// The factory runs once per item, so each item gets its own label and layout.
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
				// The path resolves against each item's binding context, so items need a Name
				// property.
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

	public class TableStyles : DataGridStyle
	{
		public TableStyles() 
		{
		}

		/// <summary>
		/// Alternating rows use light gray.
		/// </summary>
		public override Color GetAlternatingRowBackgroundColor()
		{
			return Color.LightGray;
		}
	}
}
