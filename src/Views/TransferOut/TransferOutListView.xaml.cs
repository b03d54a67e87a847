/*
 * A Xamarin.Forms page whose code-behind only loads its compiled XAML layout when constructed.
 */
using Syncfusion.ListView.XForms;
using LorroTix.ViewModels;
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
			// Builds the elements defined in the XAML, so any named element is usable only after
			// this call.
			InitializeComponent();
		}
	}
}
