/*
 * Supplies the payment post page's constructor, which only loads the page's layout declared in
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using LorroTix.ViewModels; 
using LorroTix.Behaviors; 
using LorroTix.Effects;
using ViewModels.Models; 

using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Acr.UserDialogs; 

namespace LorroTix.Views
{
	public partial class CustomerPaymentPostView
	{
		public CustomerPaymentPostView()
		{
			// This must run before any code uses the page's named XAML elements.
			InitializeComponent();
		}
	}
}
