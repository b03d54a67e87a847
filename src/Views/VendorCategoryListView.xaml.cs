/*
 * Code-behind for a compiled XAML content page that only loads its layout.
 */
using LorroTix;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorCategoryListView : ContentPage
    {
        public VendorCategoryListView()
        {
            // Builds the controls declared in the paired XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
