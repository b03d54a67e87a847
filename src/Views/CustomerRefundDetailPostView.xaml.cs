/*
 * Code-behind for a XAML-compiled Xamarin.Forms page whose constructor only loads the markup
 * layout.
 */
using Refit;
using LorroTix.Models.Reports;
using LorroTix.Services;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerRefundDetailPostView : ContentPage
	{
		public CustomerRefundDetailPostView()
		{
			// Creates the elements declared in XAML, so any code touching named elements must come
			// after this call.
			InitializeComponent();
		

        }

    }
}
