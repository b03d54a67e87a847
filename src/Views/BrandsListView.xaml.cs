/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandsListView : ContentPage
    {
        public BrandsListView()
        {
            // Builds the controls declared in the XAML; they exist only after this call.
            InitializeComponent();
        }
    }
}
