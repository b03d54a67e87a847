/*
 * Builds the customer list page from its compiled XAML and orders the list by Id, highest first.
 */
using LorroTix.ViewModels;
using Syncfusion.DataSource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerListView : ContentPage
    {
        public CustomerListView()
        {
            InitializeComponent();

            // This must follow InitializeComponent, which creates listView; the sort finds the Id
            // property by its name as text.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor
            {
                PropertyName = "Id",
                Direction = Syncfusion.DataSource.ListSortDirection.Descending
            });
        }
    }
}
