/*
 * Builds row templates for a purchase order detail form. The name and description factories both
 * pass a property path to one shared builder, which binds a left-margined label's text to that
 * path inside a horizontal stack.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	#region Design
	#endregion
	public partial class PurchaseOrderDetailFormView : ContentPage
	{
		private static DataTemplate CreateNameItemTemplate()
		{
			return CreateLabelItemTemplate("Name");
		}

		private static DataTemplate CreateDescriptionItemTemplate()
		{
			return CreateLabelItemTemplate("Description");
		}

		private static DataTemplate CreateLabelItemTemplate(string bindingPath)
		{
			// The lambda builds a new label and layout each time the template is loaded.
			return new DataTemplate(() =>
			{
				var label = new Label
				{
					Margin = new Thickness(10, 0, 0, 0),
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500
				};
				label.SetBinding(Label.TextProperty, bindingPath);

				return new StackLayout
				{
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal,
					Children = { label }
				};
			});
		}
	}
}
