/*
 * Xamarin.Forms page whose content comes from its compiled XAML; the code-behind adds nothing
 * else.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.TransferIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferInDetailFormView : ContentPage
    {
        public TransferInDetailFormView()
        {
            // Builds the XAML-defined controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
