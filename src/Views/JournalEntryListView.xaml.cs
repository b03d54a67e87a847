/*
 * Code-behind for a Xamarin.Forms page that builds its XAML layout, then orders the list's items
 * newest Date first.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JournalEntryListView : ContentPage
	{
		public JournalEntryListView()
		{
			InitializeComponent();
			// Runs after InitializeComponent, which creates listView, so its data source exists
			// before the sort is added.
			listView.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor { PropertyName = "Date", Direction = Syncfusion.DataSource.ListSortDirection.Descending });
		}
	}
}
