/*
 * Supplies a Syncfusion data grid style that changes only one thing from the base style: which
 * grid lines are drawn.
 */
#region

using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Syncfusion.XForms.ComboBox;
#endregion


namespace LorroTix.Views
{
    public class CustomGridStyle : DataGridStyle
    {
        public CustomGridStyle()
            : base()
        {
        }

        public override GridLinesVisibility GetGridLinesVisibility()
        {
            // Both draws horizontal and vertical lines between cells.
            return GridLinesVisibility.Both;
        }
    }
}
