/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout, then sets the list to
 * show its items by Date, newest first.
 */
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.ViewModels;
using Syncfusion.DataSource;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Essentials;
using Syncfusion.ListView.XForms;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderListView : ContentPage
    {
        public PurchaseOrderListView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because listView is created by the XAML and is
            // not available before that call.
            listView.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor { PropertyName = "Date", Direction = Syncfusion.DataSource.ListSortDirection.Descending });
        }
    }
}
