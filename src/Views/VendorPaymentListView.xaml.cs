/*
 * Page built from compiled XAML whose list view shows its items sorted by their Date property,
 * newest first.
 */
using Syncfusion.DataSource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorPaymentListView : ContentPage
    {
        public VendorPaymentListView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the named listView field.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor
            {
                PropertyName = "Date",
                Direction = ListSortDirection.Descending
            });
        }
    }
}
