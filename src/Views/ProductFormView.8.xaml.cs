/*
 * Code-behind for a Xamarin.Forms page whose constructor blanks the back-button title, then builds
 * the XAML layout compiled at build time.
 */
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProductFormView : ContentPage
	{
		public ProductFormView()
		{
			// This title appears on the back button of pages pushed above this one, so an empty
			// string leaves only the arrow.
			NavigationPage.SetBackButtonTitle(this, string.Empty);
			InitializeComponent();
		}
	}
}
