/*
 * Code-behind for a Xamarin.Forms page whose content comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DesignationFormView : ContentPage
	{
		public DesignationFormView()
		{
			// Builds the XAML-declared controls, so named elements exist only after this call.
			InitializeComponent();
		}
	}
}
