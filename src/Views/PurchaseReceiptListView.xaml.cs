/*
 * Code-behind for a XAML page whose Syncfusion list is set to show its items newest first, sorted
 * by their Date property.
 */
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using LorroTix.Services;
using LorroTix.ViewModels;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReceiptListView : ContentPage
    {
        public PurchaseReceiptListView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates listView; PropertyName is a
            // string that must match the items' property name.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "Date",
                Direction = ListSortDirection.Descending
            });
        }
    }
}
