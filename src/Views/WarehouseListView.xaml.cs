/*
 * Code-behind for a XAML page that only loads its compiled markup.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WarehouseListView : ContentPage
	{
		public WarehouseListView()
		{
			// Creates the controls declared in XAML before anything else touches them.
			InitializeComponent();
		}
	}
}
