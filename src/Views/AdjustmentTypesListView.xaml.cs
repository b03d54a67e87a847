/*
 * Code-behind for a XAML page whose list view shows its items ordered by their Id property,
 * highest first.
 */
namespace LorroTix.Views
{
    using Syncfusion.DataSource;
    using Plugin.Settings;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdjustmentTypesListView : ContentPage
	{
		public AdjustmentTypesListView()
        {
            InitializeComponent();
            // This must come after InitializeComponent, which creates listView from the XAML;
            // items with Id 3, 1, 2 then display as 3, 2, 1.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "Id",
                Direction = ListSortDirection.Descending,
            });
        }
    }
}
