/*
 * Code-behind for a page that builds its XAML layout and then sorts the list's items by Date,
 * newest first.
 */
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.DataSource;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleDeliveryListView : ContentPage
    {
        public SaleDeliveryListView()
        {
            InitializeComponent();
            // This has to run after InitializeComponent, which creates listView; the string "Date"
            // must match the property name on the bound items.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor { PropertyName = "Date", Direction = ListSortDirection.Descending });
        }
    }
}
