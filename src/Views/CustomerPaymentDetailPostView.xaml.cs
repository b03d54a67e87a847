/*
 * Xamarin.Forms page whose constructor only loads its XAML layout; it holds no state or logic.
 */
using Xamarin.Forms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using SQLite;
using LorroTix.ViewModels;
using LorroTix.Models;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.SfAutoComplete.XForms;

namespace LorroTix.Views
{
	public partial class CustomerPaymentDetailPostView : ContentPage
	{
		public CustomerPaymentDetailPostView()
		{
			// Builds the controls declared in the page's XAML; without this call the page would
			// show nothing.
			InitializeComponent();
        }
	}
}
