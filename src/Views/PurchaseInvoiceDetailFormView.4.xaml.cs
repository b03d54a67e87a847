/*
 * Xamarin.Forms page code whose constructor loads the page's compiled XAML layout.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseInvoiceDetailFormView : ContentPage
	{
        public PurchaseInvoiceDetailFormView()
		{
			// Named XAML elements stay null until this builds them.
			InitializeComponent();
		}
    }
}
