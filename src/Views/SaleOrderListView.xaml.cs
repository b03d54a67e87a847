/*
 * Code-behind for a page that loads its XAML layout and then makes the list show its items sorted
 * by date, newest first.
 */
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderListView : ContentPage
    {
        private SfPullToRefresh pullToRefresh;
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;

        public SaleOrderListView()
        {
            // Runs before the sort setup so the XAML-defined content is loaded before the list's
            // data source is configured.
            InitializeComponent();

            // The property is named by string, so renaming the items' Date property would not
            // raise a compile error.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor
            {
                PropertyName = "Date",
                Direction = ListSortDirection.Descending
                    
            });
        }
    }
}
