/*
 * Sets up a compiled XAML page whose list view sorts its items by Id, highest first.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.DataSource;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerCategoryListView : ContentPage
    {
        public CustomerCategoryListView()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates listView from the XAML; the property
            // name "Id" is matched against the bound items by name.
            listView.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor()
            {
                PropertyName = "Id",
                Direction = Syncfusion.DataSource.ListSortDirection.Descending
            });
        }
    }
}
