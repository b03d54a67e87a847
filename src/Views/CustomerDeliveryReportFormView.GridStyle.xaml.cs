/*
 * Supplies a Syncfusion data grid style whose only change from the default is a light gray
 * background for alternating rows.
 */
using LorroTix.Constants;
using LorroTix.ViewModels;
using LorroTix.ViewModels.Reports;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	public partial class CustomerDeliveryReportFormView : ContentPage
	{
	}

	public class GridStyles : Syncfusion.SfDataGrid.XForms.DataGridStyle
    {
        public override Color GetAlternatingRowBackgroundColor()
        {
            // Returns a fixed color on every call, so no app setting affects it.
            return Color.LightGray;
        }
    }
}
