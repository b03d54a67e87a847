/*
 * Code-behind for a XAML-compiled view; its constructor only loads the markup.
 */
using LorroTix.Models;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DepartmentsFormView
	{
		public DepartmentsFormView()
		{
			// Builds the controls declared in the paired XAML file.
			InitializeComponent();
		}
	}
}
