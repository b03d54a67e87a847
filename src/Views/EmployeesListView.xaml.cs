/*
 * Xamarin.Forms page code-behind that loads its XAML, then sorts the list by Id, highest first.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class EmployeesListView : ContentPage
    {
        public EmployeesListView ()
		{
			InitializeComponent ();
            // Must follow InitializeComponent, which creates listView from the XAML.
            listView.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor { PropertyName = "Id", Direction = Syncfusion.DataSource.ListSortDirection.Descending });
        }
	}
}
