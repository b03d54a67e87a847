/*
 * Builds a DataTemplate whose content is a padded stack layout holding one bold, medium-size label
 * reading "Filter ".
 */
using LorroTix.Utilities;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	public partial class DueInvoiceReportFormView : ContentPage
	{
		private DataTemplate CreateFilterHeaderTemplate()
		{
			// The factory lambda runs on every instantiation, so each use of the template gets its
			// own new views rather than one shared instance.
			return new DataTemplate(() =>
			{
				var header = new StackLayout
				{
					Padding = new Thickness(10, 10, 0, 0)
				};
				header.Children.Add(new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					HorizontalTextAlignment = TextAlignment.Start,
					Text = "Filter ",
					VerticalTextAlignment = TextAlignment.Center
				});
				return header;
			});
		}
	}
}
