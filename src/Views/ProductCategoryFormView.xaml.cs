/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductCategoryFormView : ContentPage
    {
        public ProductCategoryFormView()
        {
            // Builds the controls declared in the XAML, so the page is empty without this call.
            InitializeComponent();
        }
    }
}
