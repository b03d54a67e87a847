/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time and loaded when
 * constructed.
 */
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.SerialNumber
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SerialNumberFormView : ContentPage
    {
        public SerialNumberFormView()
        {
            // Loads the XAML-defined controls, which are not available before this call.
            InitializeComponent();
        }
    }
}
