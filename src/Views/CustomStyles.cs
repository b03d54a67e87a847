/*
 * Supplies a Syncfusion data grid style whose only change is painting alternating rows light gray.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public class CustomStyles : DataGridStyle
    {
        public CustomStyles()
        {
        }

        public override Color GetAlternatingRowBackgroundColor()
        {
            return Color.LightGray;
        }
    }
}
