/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReturnDetailFormView : ContentPage
    {
        public PurchaseReturnDetailFormView()
        {
            // Builds the XAML-declared controls; any code touching them must run after this.
            InitializeComponent();
        }
    }
}
