/*
 * Code-behind for a Xamarin.Forms page whose XAML-built list is sorted by descending Id.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.DataSource;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BankAccountListView : ContentPage
	{
		public BankAccountListView()
		{
			InitializeComponent();
			// Must follow InitializeComponent, which creates listView, so rows with the highest Id
			// appear first.
			listView.DataSource.SortDescriptors.Add(new SortDescriptor { PropertyName = "Id", Direction = ListSortDirection.Descending });
		}
	}
}
