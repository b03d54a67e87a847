/*
 * Xamarin.Forms page code-behind: it loads the compiled XAML, which creates listView and so must
 * come first, then orders the list's items by their Date property, newest first.
 */
namespace LorroTix.Views
{
    using Syncfusion.DataSource;
    using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StockMovementListView : ContentPage
	{
		public StockMovementListView()
		{
			InitializeComponent();
			listView.DataSource.SortDescriptors.Add(new SortDescriptor { PropertyName = "Date", Direction = ListSortDirection.Descending });
		}
	}
}
