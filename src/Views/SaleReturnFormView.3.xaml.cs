using Acr.UserDialogs;
using LorroTix.Behaviors;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    /// <summary>
    /// Interaction logic for SaleReturnFormView.xaml
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnFormView : ContentPage
    {
    }
}
