/*
 * Code-behind for a Xamarin.Forms page compiled from XAML, adding no logic beyond loading its
 * markup.
 */
namespace LorroTix.Views
{
    using Xamarin.Forms;
    using LorroTix.ViewModels;
    using Xamarin.Forms.Xaml;

    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class AdjustmentTypesFormView : ContentPage
    {
        public AdjustmentTypesFormView()
        {
            // Builds the controls declared in the XAML; without it the page shows nothing.
            InitializeComponent();
        }
	}
}
