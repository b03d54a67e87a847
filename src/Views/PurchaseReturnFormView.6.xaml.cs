using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseReturnFormView : ContentPage
	{
	}
}
