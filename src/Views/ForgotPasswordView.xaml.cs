/*
 * Page code-behind whose whole layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgotPasswordView : ContentPage
	{
		public ForgotPasswordView()
		{
			// Named XAML elements stay null until this call runs.
			InitializeComponent();
		}
	}
}
