/*
 * Builds the inventory adjustment list page and orders its list newest first by date.
 */
using Syncfusion.DataSource;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class InventoryAdjustmentListView : Xamarin.Forms.ContentPage
	{
		public InventoryAdjustmentListView ()
		{
			InitializeComponent ();
			// This must follow InitializeComponent, which creates listView; items sort on their
			// Date property, descending.
			listView.DataSource.SortDescriptors.Add ( new SortDescriptor ( ) {PropertyName = "Date", Direction = ListSortDirection.Descending} ) ;
		}
	}
}
