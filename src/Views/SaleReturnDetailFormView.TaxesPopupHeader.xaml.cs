/*
 * Builds the taxes popup header as a padded stack layout holding a bold, black, single-line title
 * whose text binds to TaxesPopupTitle on the header's binding context.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class SaleReturnDetailFormView : ContentPage
	{
		private DataTemplate CreateTaxesPopupHeaderTemplate()
		{
			// The factory runs once per instantiation, so each header gets its own label and
			// layout.
			return new DataTemplate(() =>
			{
				var titleLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = 19,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					TextColor = Color.Black
				};
				titleLabel.SetBinding(Label.TextProperty, "TaxesPopupTitle");

				var headerLayout = new StackLayout
				{
					Padding = new Thickness(20, 10, 0, 0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				headerLayout.Children.Add(titleLabel);
				return headerLayout;
			});
		}
	}
}
