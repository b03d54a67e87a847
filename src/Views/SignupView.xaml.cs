/*
 * Xamarin.Forms page whose constructor only loads its XAML-defined layout.
 */
using LorroTix.ViewModels;
using LorroTix.Validations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class SignupView : ContentPage
    {
        public SignupView()
        {
            // Builds the controls declared in XAML, which must exist before any use.
            InitializeComponent();
        }
    }
}
