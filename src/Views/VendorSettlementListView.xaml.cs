/*
 * Code-behind for a Xamarin.Forms page whose Syncfusion list view shows its items sorted by their
 * Date property, newest first.
 */
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorSettlementListView : ContentPage
    {

        public VendorSettlementListView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which assigns listView from the XAML.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "Date",
                Direction = ListSortDirection.Descending,
            });
        }

    }
}
