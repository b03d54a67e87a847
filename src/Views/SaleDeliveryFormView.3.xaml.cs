/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleDeliveryFormView : ContentPage
	{
		public SaleDeliveryFormView()
		{
			// Loads the XAML-defined controls; named elements are null before this call.
			InitializeComponent();
		}
	}
}
