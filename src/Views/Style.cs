/*
 * Data grid style that gives alternating rows a light gray background.
 */
using Xamarin.Forms;
using Syncfusion.SfDataGrid.XForms;

namespace LorroTix.Views
{
	public class Style : DataGridStyle
	{
		public Style()
		{
		}

		public override Color GetAlternatingRowBackgroundColor()
		{
			return Color.LightGray;
		}
	}
}
