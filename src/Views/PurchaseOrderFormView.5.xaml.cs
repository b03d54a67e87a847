/*
 * Code-behind for a Xamarin.Forms page whose constructor only builds the layout declared in its
 * compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Autofac;

using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfMaskedEdit.XForms;
using Syncfusion.SfDataGrid.XForms;

using LorroTix.ViewModels;
using LorroTix.Database;
using LorroTix.Services;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseOrderFormView : ContentPage
	{
		public PurchaseOrderFormView()
		{
			// Creates the XAML-declared controls; named elements stay null until this call
			// returns.
			this.InitializeComponent ();
		}
	}
}
