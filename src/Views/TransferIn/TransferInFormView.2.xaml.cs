/*
 * Gives the transfer-in form page a constructor that only loads its XAML layout, and silences the
 * async-void warning for the whole file.
 */
#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void
using System.Threading.Tasks;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Behaviors;
using LorroTix.Models;
using LorroTix;

namespace LorroTix.Views.TransferIn
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransferInFormView : ContentPage
	{
		public TransferInFormView()
		{
			// Builds the controls declared in the XAML; named elements stay unset until this call
			// returns.
			InitializeComponent();
		}
	}
}
