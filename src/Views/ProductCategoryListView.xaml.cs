/*
 * Builds the product category page from its XAML and sorts its list by Id, largest first.
 */
using Syncfusion.DataSource;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductCategoryListView : ContentPage
    {
        public ProductCategoryListView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which is what assigns listView.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor() { PropertyName = "Id", Direction= ListSortDirection.Descending });

        }
    }
}
