/*
 * Code-behind for a XAML page that builds its compiled layout, then has the page's list view sort
 * its items by Id, highest first.
 */
using Xamarin.Forms;
using Syncfusion.DataSource;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DesignationsListView : ContentPage
    {      
        public DesignationsListView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates listView from the XAML; before
            // that call the field is still null.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "Id",
                Direction = ListSortDirection.Descending
            });
        }
    }
}
