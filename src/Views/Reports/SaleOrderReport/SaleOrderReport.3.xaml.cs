/*
 * Builds the sale order report page, binding it to a view model made from its grid and pager,
 * styling the grid, and opening the full-screen dialog from the popup button.
 */
using LorroTix.Controls;
using LorroTix.Providers;
using LorroTix.ViewModels.Reports;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.SaleOrderReport
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleOrderReport : ContentPage
	{
		public SaleOrderReportViewModel salesOrderReportViewModel { get; set; }

		public SaleOrderReport ()
		{
			InitializeComponent ();
			// The grid and pager are created by InitializeComponent, so it must run before this
			// line.
			BindingContext = salesOrderReportViewModel = new SaleOrderReportViewModel(dataGrid, dataPager);
            dataGrid.GridStyle = new BlueStyle();
            fullScreenPopupButton.Clicked += FilterImageButton_Clicked;
            InitLocalization();
        }

        private void InitLocalization()
        {
        }

        private void FilterImageButton_Clicked(object sender, EventArgs e)
        {
            FullScreenDialog.Show();
        }
    }
}
