/*
 * Supplies a row template that shows each item's Name in one indented black label, and a data grid
 * style that shades alternating rows light gray.
 */
using Xamarin.Forms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;

using LorroTix.Models;
using LorroTix.ViewModels;

using Syncfusion.Licensing;
using Syncfusion.XForms.Buttons;

namespace LorroTix.Views
{
	public partial class InventoryDetailWithValueReportFormView : ContentPage
	{
		private DataTemplate CreateNameItemTemplate()
		{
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
				// The path binds to Name on each row's binding context, not on this page.
				nameLabel.SetBinding(Label.TextProperty, "Name");

				return new StackLayout
				{
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal,
					Children = { nameLabel }
				};
			});
		}
	}

	public class Styles : DataGridStyle
	{
		public Styles()
		{
		}
		/// <summary>
		/// Only this color is overridden; the other colors stay as the base style sets them.
		/// </summary>
		public override Color GetAlternatingRowBackgroundColor()
		{
			return Color.LightGray;
		}
	}
}
