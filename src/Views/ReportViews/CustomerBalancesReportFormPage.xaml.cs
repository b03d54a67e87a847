/*
 * Code-behind for the customer balances report page: once the XAML is loaded it keeps the view
 * model from the BindingContext and a reference to the data grid, and it can reset the grid's
 * sorting.
 */
using LorroTix.ViewModels.Reports;
using Syncfusion.SfDataGrid.XForms;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.ReportViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerBalancesReportFormPage : ContentPage
    {
        CustomerBalancesReportFormViewModel customerBalancesReportFormViewModel;
        SfDataGrid globleDataGrid;
		public CustomerBalancesReportFormPage()
		{
			InitializeComponent();
            // The as cast yields null if the BindingContext set by the XAML is not this view model
            // type.
            customerBalancesReportFormViewModel = (this.BindingContext as CustomerBalancesReportFormViewModel);
            globleDataGrid = DataGrid;
		}
        /// <summary>
        /// Leaves the grid sorted by MaximumState alone, in descending order.
        /// </summary>
        public void GroupChangeSorting()
        {
            // Clear old sorting
            DataGrid.SortColumnDescriptions.Clear();
            // Apply new sorting
            DataGrid.SortColumnDescriptions.Add(new SortColumnDescription() { ColumnName = "MaximumState", SortDirection = ListSortDirection.Descending });
        }
    }
}
