/*
 * Code-behind page that only loads its XAML-defined layout, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleDeliveryDetailFormView : ContentPage
	{
		public SaleDeliveryDetailFormView()
		{
			// Builds the XAML layout; named elements stay null until this call runs.
			InitializeComponent();
		}
	}
}
