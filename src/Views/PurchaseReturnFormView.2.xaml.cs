/*
 * Xamarin.Forms page code-behind whose constructor only builds the layout declared in its compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.ListView.XForms;
using LorroTix.Helpers;
using LorroTix.Resources.Strings;
using SQLite;
using SQLiteNetExtensions.Extensions;


namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseReturnFormView : ContentPage
	{
		public PurchaseReturnFormView ()
		{
			// Creates the XAML-declared controls; named elements stay null until this call runs.
			InitializeComponent ();
		}
	}
}
