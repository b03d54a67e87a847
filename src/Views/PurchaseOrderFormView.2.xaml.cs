/*
 * Backs a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderFormView : ContentPage
    {
        public PurchaseOrderFormView()
        {
            // Builds the controls from the XAML, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
