/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using LorroTix.ViewModels;
using Xamarin.Forms.Xaml;


namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleDeliveryFormView : ContentPage
    {
        public SaleDeliveryFormView()
        {
            // Builds the controls declared in the XAML; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
