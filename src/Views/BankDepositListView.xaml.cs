/*
 * Page that loads its XAML layout, then orders its list by Date, newest first.
 */
using Syncfusion.DataSource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankDepositListView : ContentPage
    {
        public BankDepositListView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates listView; "Date" must match a
            // property on the listed items.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor
            {
                PropertyName = "Date",
                Direction = ListSortDirection.Descending
            });
        }
    }
}
