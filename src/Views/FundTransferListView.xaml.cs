/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML layout and sorts the
 * Syncfusion list by its Date property, newest first.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FundTransferListView : ContentPage
    {
        public FundTransferListView()
        {
            InitializeComponent();
            // This must come after InitializeComponent, which creates the XAML-named listView
            // field.
            listView.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor()
            {
                PropertyName = "Date",
                Direction = Syncfusion.DataSource.ListSortDirection.Descending
            });
        }
    }
}
