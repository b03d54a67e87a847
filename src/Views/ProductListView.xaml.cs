/*
 * Code-behind page that loads its compiled XAML, then orders the list view's items by Id, highest
 * first.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.DataSource;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductListView : ContentPage
	{
        public ProductListView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates listView from the XAML.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor { PropertyName = "Id", Direction = ListSortDirection.Descending });
        }
    }
}
