using Syncfusion.ListView.XForms;
using LorroTix.Interfaces;
using LorroTix.ViewModels;
using Syncfusion.SfPopupLayout.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.TransferOut
{
    /// <summary>
    /// Transfer out list view
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferOutListView : ContentPage
    {
		public TransferOutListView()
		{
			// Sets no BindingContext; every command and list binding in the XAML needs one
			// assigned.
			InitializeComponent();
		}
	}
}
