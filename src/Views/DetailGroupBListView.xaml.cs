/*
 * Backs a Xamarin.Forms page whose layout lives entirely in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailGroupBListView : ContentPage
	{
		public DetailGroupBListView()
		{
			// Builds the XAML-defined content; named elements are unset before this call.
			InitializeComponent();
		}
	}
}
