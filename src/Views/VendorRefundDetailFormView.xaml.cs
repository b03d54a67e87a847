/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its compiled XAML; it adds
 * no behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Models;
using LorroTix.ViewModels;
using Acr.UserDialogs;
using LorroTix.Extensions;
using LorroTix.Constants;
using Syncfusion.SfAutoComplete.XForms;
namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VendorRefundDetailFormView : ContentPage
	{
		public VendorRefundDetailFormView()
		{
			// Builds the XAML-defined elements; anything touching named controls must run after
			// this call.
			InitializeComponent();
		}
	}
}
