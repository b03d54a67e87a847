/*
 * Builds a DataTemplate for a header: a stack with top and left padding holding one bold,
 * medium-sized label reading "Filter ".
 */
using Xamarin.Forms;
using LorroTix.Controls;
using LorroTix.Extensions;

namespace LorroTix.Views
{
	public partial class CustomerPaymentReportFormView : ContentPage
	{
		private static DataTemplate CreateFilterHeaderTemplate ()
		{
			// The factory runs each time the template is inflated, so each header gets its own
			// layout and label.
			return new DataTemplate (() =>
			{
				var headerLayout = new StackLayout
				{
					Padding = new Thickness (10, 10, 0, 0)
				};
				headerLayout.Children.Add (new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
					HorizontalTextAlignment = TextAlignment.Start,
					Text = "Filter ",
					VerticalTextAlignment = TextAlignment.Center
				});
				return headerLayout;
			});
		}
	}
}
