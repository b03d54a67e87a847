/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; the constructor only
 * loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Regions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegionListView : ContentPage
	{
		public RegionListView()
		{
			// Builds the controls declared in XAML; they can't be used before this runs.
			InitializeComponent();
        }
	}
}
