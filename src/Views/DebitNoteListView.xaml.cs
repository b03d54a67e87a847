/*
 * Code-behind for a page whose list view shows items sorted by their Date property, newest first.
 */
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebitNoteListView : ContentPage
    {
        public DebitNoteListView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates listView from the XAML.
            listView.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor()
            {
                PropertyName = "Date",
                Direction = Syncfusion.DataSource.ListSortDirection.Descending
            });
        }

    }
}
