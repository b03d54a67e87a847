/*
 * Backs a XAML-defined page whose constructor only loads its compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms.DataPager;

namespace LorroTix.Views.ReferralProgram
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PointHistory : ContentPage
	{
        public PointHistory()
		{
			// Named XAML elements stay null until this call builds them.
			InitializeComponent();
        }
    }
}
