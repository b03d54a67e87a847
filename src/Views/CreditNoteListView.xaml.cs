/*
 * Page code-behind that sorts its list view by Date, newest first.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.DataSource;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreditNoteListView : ContentPage
    {
        public CreditNoteListView()
        {
            InitializeComponent ();
            // Must follow InitializeComponent, which creates listView from the XAML.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor { PropertyName = "Date", Direction = ListSortDirection.Descending });
        }
    }
}
