/*
 * Paints alternating grid rows light gray, leaving other colors to the base style.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public class GridStyle:DataGridStyle
    {
 

        public override Color GetAlternatingRowBackgroundColor()
        {
            return Color.LightGray;
        }
    }
}
