/*
 * Code-behind for a Xamarin.Forms page; the constructor shown only builds the page's XAML-compiled
 * layout.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using LorroTix.Interface;
using LorroTix.Model;
using LorroTix.ViewModels;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleQuotationDetailFormView : ContentPage
	{	
		public SaleQuotationDetailFormView ()
		{
			// Builds the controls declared in the XAML, so named elements are null until this call
			// returns.
			InitializeComponent ();
		}
	}
}
