/*
 * Builds a section-header template that shows a bold, medium-sized "Filter" label in a stack
 * layout.
 */
using Xamarin.Forms;
using LorroTix.Models;

namespace LorroTix.Views
{
	public partial class AgedAccountReceivableReportFormView : ContentPage
	{
		private DataTemplate CreateFilterHeaderTemplate()
		{
			// The lambda runs each time the template is inflated, so every header gets its own new
			// label and layout.
			return new DataTemplate(() =>
			{
				var filterLabel = new Label
				{
					Text = "Filter",
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Start,
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
				};

				// Insets the label 10 units from the left and top only.
				var layout = new StackLayout
				{
					Padding = new Thickness(10, 10, 0, 0)
				};
				layout.Children.Add(filterLabel);

				return layout;
			});
		}
	}
}
