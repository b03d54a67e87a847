/*
 * Code-behind for a Xamarin.Forms page laid out in build-compiled XAML, with no logic of its own.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailGroupAListView : ContentPage
    {
        public DetailGroupAListView()
        {
            // Builds the XAML-declared controls, so named elements are usable only after this
            // call.
            InitializeComponent();
        }
    }
}
