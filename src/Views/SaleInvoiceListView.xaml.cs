using LorroTix.ViewModels;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleInvoiceListView : ContentPage
    {
        public SaleInvoiceListView()
        {
            InitializeComponent();     
            // Must follow InitializeComponent, which creates listView; "Date" names an item
            // property, and descending shows newest invoices first.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "Date",
                Direction = ListSortDirection.Descending
            }); ;
        }
    }
}
