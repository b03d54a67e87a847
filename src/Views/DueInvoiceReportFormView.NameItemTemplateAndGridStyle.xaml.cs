/*
 * Builds the row template for name items on the due invoice report page, and a grid style that
 * shades alternating rows light gray. Both template properties share one factory, so the two
 * templates are identical.
 */
using Syncfusion.SfDataGrid.XForms;
using LorroTix.ViewModels;
using LorroTix.Models;
using Syncfusion.SfPullToRefresh.XForms;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class DueInvoiceReportFormView : ContentPage
	{
		internal DataTemplate FirstNameItemTemplate
		{
			// Each read builds a new DataTemplate, so two reads never return the same instance.
			get { return CreateNameItemTemplate(); }
		}

		internal DataTemplate SecondNameItemTemplate
		{
			get { return CreateNameItemTemplate(); }
		}

		private static DataTemplate CreateNameItemTemplate()
		{
			return new DataTemplate(() =>
			{
				Label nameLabel = new Label
				{
					Margin = new Thickness(10.0, 0.0, 0.0, 0.0),
					FontSize = 18.0,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500.0
				};
				// The path is resolved against each item's binding context.
				nameLabel.SetBinding(Label.TextProperty, "Name");

				StackLayout itemLayout = new StackLayout
				{
					Padding = new Thickness(2.0, 0.0, 0.0, 2.0),
					Orientation = StackOrientation.Horizontal
				};
				itemLayout.Children.Add(nameLabel);
				return itemLayout;
			});
		}
	}

	public class GridsStyle: DataGridStyle
    {
		public GridsStyle()
        {

        }

        public override Xamarin.Forms.Color GetAlternatingRowBackgroundColor()
		{
			// Only the alternating rows get this color.
			return Xamarin.Forms.Color.LightGray;
		}
	}
}
