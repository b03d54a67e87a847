/*
 * Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChartOfAccountListView : ContentPage {

        public ChartOfAccountListView() {
            // Builds the XAML controls, so named elements are null until this runs.
            this.InitializeComponent();
        }
    }
}
