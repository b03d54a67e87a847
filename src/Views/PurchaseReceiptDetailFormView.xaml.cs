/*
 * Code-behind for a XAML content page whose layout comes entirely from compiled markup.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReceiptDetailFormView : ContentPage
    {
        public PurchaseReceiptDetailFormView()
        {
            // Builds the markup-declared elements; named controls are null until this runs.
            InitializeComponent();
        }
    }
}
