/*
 * Partial page whose constructor loads its compiled XAML, plus a static factory for a row template
 * that binds each item's Name and Code properties to two side-by-side labels.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using LorroTix.ViewModels.PurchaseInvoiceViewModels;
using LorroTix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Utilities;
using Syncfusion.XForms.PopupLayout;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseInvoiceDetailFormView : ContentPage
	{
		public PurchaseInvoiceDetailFormView ()
		{
			// Creates the XAML-declared controls; it must run before any named element of the page
			// is used.
			InitializeComponent ();
			
		}

		// Item layout used by the pick lists: name on the left, code right-aligned.
		private static DataTemplate CreateNameCodeItemTemplate()
		{
			// The lambda runs for each row the template realizes, so every row gets its own label
			// instances and bindings.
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
				// The path resolves against the row's BindingContext, which is the item shown in
				// that row.
				nameLabel.SetBinding(Label.TextProperty, "Name");

				var codeLabel = new Label
				{
					Margin = new Thickness(0, 0, 10, 0),
					FontSize = 14,
					HorizontalTextAlignment = TextAlignment.End,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500
				};
				codeLabel.SetBinding(Label.TextProperty, "Code");

				return new StackLayout
				{
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal,
					Children = { nameLabel, codeLabel }
				};
			});
		}
	}
}
