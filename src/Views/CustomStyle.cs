/*
 * Syncfusion data grid style that paints alternating rows light gray, leaving all other styling to
 * the base.
 */
using Xamarin.Forms;
using Syncfusion.SfDataGrid.XForms;

namespace LorroTix.Views
{
    public class CustomStyle : DataGridStyle
    {
        public CustomStyle() : base()
        {
        }

        public override Color GetAlternatingRowBackgroundColor()
        {
            return Color.LightGray;
        }
    }
}
