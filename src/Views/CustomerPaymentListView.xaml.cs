/*
 * Builds the page from its XAML, then sorts its list view's items by their Date property, newest
 * first.
 */
using Plugin.Settings;
using LorroTix.ViewModels;
using Syncfusion.DataSource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extended;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerPaymentListView : ContentPage
    {
         
        public CustomerPaymentListView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates listView.
            this.listView.DataSource.SortDescriptors.Add(new SortDescriptor { PropertyName = "Date", Direction = ListSortDirection.Descending });
        }
    }
}
