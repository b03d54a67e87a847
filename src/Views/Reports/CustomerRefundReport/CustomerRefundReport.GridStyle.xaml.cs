/*
 * Gives the grid a Syncfusion style whose one change from the base style is light gray alternating
 * rows; the page's partial class adds nothing here.
 */
using Xamarin.Forms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfAutoComplete.XForms;
using System.Net.Http;
using Syncfusion.XForms.ComboBox;
using Xamarin.Essentials;
using LorroTix.ViewModels;
using LorroTix.Services;
using Syncfusion.XForms.Buttons;
using LorroTix.Views.Reports.CustomerRefundReport;

namespace LorroTix.Views.Reports.CustomerRefundReport
{
    public partial class CustomerRefundReport : ContentPage
    {
    }

    public class GridStyle : DataGridStyle
    {
        public GridStyle()
        {
        }

        /// <summary>
        /// Every alternating row gets this fixed color; other row colors come from the base style.
        /// </summary>
        public override Color GetAlternatingRowBackgroundColor() => Color.LightGray;
    }
}
