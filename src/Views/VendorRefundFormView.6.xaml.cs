/*
 * Xamarin.Forms page code-behind whose constructor only loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VendorRefundFormView : ContentPage
	{
		public VendorRefundFormView ()
		{
			// Builds the XAML-declared controls, so this must run before they are used.
			InitializeComponent ();
		}
	}
}
