/*
 * Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaxesListView : ContentPage
    {
        public TaxesListView()
        {
            // Builds the controls declared in XAML; must run before they are used.
            InitializeComponent();
        }
    }
}
