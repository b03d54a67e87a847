/*
 * Builds a data template whose views are a vertical stack containing one black, 18-point label
 * showing the bound item's Name.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

using Syncfusion.SfDataGrid.XForms;
using LorroTix.ViewModels;
using LorroTix.Services;
using LorroTix.ViewModels.Reports;

namespace LorroTix.Views
{
	public partial class InventoryDetailReportFormView : ContentPage
	{
		private static DataTemplate CreateNameItemTemplate()
		{
			// The factory runs per item, giving each item its own views.
			return new DataTemplate(() =>
			{
				StackLayout stackLayout = new StackLayout
				{
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Vertical
				};
				Label label = new Label
				{
					Margin = new Thickness(10, 0, 0, 0),
					FontSize = 18,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500
				};
				// The path is resolved against each item's binding context at runtime.
				label.SetBinding(Label.TextProperty, "Name");
				stackLayout.Children.Add(label);
				return stackLayout;
			});
		}
	}
}
