/*
 * Builds a data template for the taxes popup header: a padded stack holding one bold, centered,
 * wrapping label whose text comes from the bound object's TaxesPopupTitle.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class PurchaseReturnDetailFormView : ContentPage
	{
		private DataTemplate CreateTaxesPopupHeaderTemplate()
		{
			// The factory runs on each instantiation, so every header gets fresh views.
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					Padding = new Thickness(20.0, 10.0, 0.0, 0.0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				var title = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = 19,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.WordWrap,
					TextColor = Color.Black
				};
				// No source is given, so the path resolves against the created view's
				// BindingContext.
				title.SetBinding(Label.TextProperty, "TaxesPopupTitle");

				layout.Children.Add(title);
				return layout;
			});
		}
	}
}
