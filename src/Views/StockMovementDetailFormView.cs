/*
 * Xamarin.Forms page whose XAML-declared layout is compiled ahead of time and loaded on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockMovementDetailFormView : ContentPage
    {
        public StockMovementDetailFormView()
        {
            // Named XAML controls are unset until this runs.
            InitializeComponent();
        }
    }
}
