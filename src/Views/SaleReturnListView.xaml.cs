/*
 * Code-behind for a XAML page whose list view shows items sorted by their Date property, newest
 * first.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnListView : ContentPage
    {
        public SaleReturnListView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which is what creates listView from the XAML.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "Date",
                Direction = ListSortDirection.Descending
            });
        }
    }
}
