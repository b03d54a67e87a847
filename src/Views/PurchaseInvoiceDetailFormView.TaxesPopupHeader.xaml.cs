/*
 * Builds in code a header view: a padded stack holding one bold, centered, word-wrapping black
 * title whose text binds to TaxesPopupTitle.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Syncfusion.XForms.ComboBox;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using LorroTix.Behaviors;
using LorroTix.Models;
using LorroTix.Extensions;

namespace LorroTix.Views
{
	public partial class PurchaseInvoiceDetailFormView : ContentPage
	{
		/// <summary>
		/// Each call builds new view instances, and the object return type fits the
		/// Func&lt;object&gt; that a Xamarin.Forms DataTemplate accepts.
		/// </summary>
		object LoadDataTemplate()
		{
			StackLayout layout = new StackLayout()
			{
				Padding = new Thickness(20, 10, 0, 0), 
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Label titleLabel = new Label()
			{
				FontSize = 19, 
				FontAttributes  = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				LineBreakMode = LineBreakMode.WordWrap
			};
			// The path resolves against the BindingContext the label inherits, so the title stays
			// empty until that context has a TaxesPopupTitle property.
			titleLabel.SetBinding(Label.TextProperty, "TaxesPopupTitle");
			titleLabel.TextColor = Color.Black;
			layout.Children.Add(titleLabel);
			return layout;
		}
	}
}
