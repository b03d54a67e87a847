/*
 * Sets up the customer settlement page so its list shows entries newest first, sorted descending
 * by each item's Date property.
 */
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerSettlementListView : ContentPage
    {        
        public CustomerSettlementListView()
        {
            InitializeComponent();
            
            // This must follow InitializeComponent, because listView is created when the XAML
            // loads.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor{
                PropertyName = "Date",
                Direction = ListSortDirection.Descending
            });
        }
    }
}
