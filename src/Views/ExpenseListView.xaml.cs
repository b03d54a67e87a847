/*
 * Builds the expense list page from its XAML and then sorts the list view's items by Date, newest
 * first.
 */
using LorroTix.Models;
using Syncfusion.ListView.XForms;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{	
	[XamlCompilationAttribute(XamlCompilationOptions.Compile)]	
	public partial class ExpenseListView : ContentPage
	{
		public ExpenseListView ()
		{
			InitializeComponent ();
            // This must follow InitializeComponent, which creates listView from the XAML.
            listView.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor { PropertyName = "Date", Direction = Syncfusion.DataSource.ListSortDirection.Descending });

        }
	}
}
