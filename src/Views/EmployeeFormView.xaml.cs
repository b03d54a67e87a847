using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmployeeFormView : ContentPage
	{
		public EmployeeFormView()
		{
			// Builds the layout from markup; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
