/*
 * Code-behind for a XAML page that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VendorCategoryFormView : ContentPage
	{
		public VendorCategoryFormView()
		{
			// Loads the XAML-declared controls, which are unset until this runs.
			InitializeComponent();
		}
	}
}
