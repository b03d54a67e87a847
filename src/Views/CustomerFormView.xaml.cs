/*
 * Code-behind for the customer form page; it only loads the page's compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerFormView : ContentPage
    {
        public CustomerFormView()
        {
            InitializeComponent();
        }
    }
}
