/*
 * Builds a page whose list shows its items sorted by Id, highest first.
 */
using Xamarin.Forms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.DataSource;

namespace LorroTix.Views
{
    public partial class DepartmentsListView : ContentPage
    {
        public DepartmentsListView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because listView only exists once the XAML has been
            // loaded.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor
            {
                PropertyName = "Id",
                Direction = Syncfusion.DataSource.ListSortDirection.Descending
            });
        }
    }
}
