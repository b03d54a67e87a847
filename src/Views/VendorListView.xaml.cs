/*
 * Builds a page from its compiled XAML and sets its list control to show items sorted by Id,
 * highest first.
 */
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorListView : ContentPage
    {
        public VendorListView()
        {
            InitializeComponent();

            // This must follow InitializeComponent, since listView only exists once the XAML has
            // loaded.
            listView.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor()
            {
                PropertyName = "Id",
                Direction = Syncfusion.DataSource.ListSortDirection.Descending
            });
        }
    }
}
