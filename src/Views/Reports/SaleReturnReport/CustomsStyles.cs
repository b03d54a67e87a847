/*
 * Styles a Syncfusion data grid so that alternating rows are light gray, overriding only that
 * color.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace LorroTix.Views.Reports.SaleReturnReport
{
    public class CustomsStyles : DataGridStyle
    {
        public CustomsStyles()
        {            
        }

        /// <summary>
        /// All other grid colors keep the DataGridStyle defaults.
        /// </summary>
        public override Color GetAlternatingRowBackgroundColor()
        {
            return Color.LightGray;
        }
    }
}
