/*
 * Code-behind for a Xamarin.Forms page whose XAML-defined layout is compiled and loaded by
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankAccountFormView : ContentPage
    {
        public BankAccountFormView()
        {
            InitializeComponent();
        }
    }
}
