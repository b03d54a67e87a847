/*
 * Builds the purchase invoice form page from its compiled XAML layout and binds it to a new view
 * model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

using LorroTix.Core.Helpers;
using LorroTix.Core.Localization;
using LorroTix.Core.Models;
using LorroTix.ViewModels;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseInvoiceFormView : ContentPage
	{
		public PurchaseInvoiceFormView()
		{
			InitializeComponent();
			// Each page instance gets its own view model.
			BindingContext = new PurchaseInvoiceFormViewModel();
		}
	}
}
