/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyListView : ContentPage
    {
        public CompanyListView()
        {
            // Builds the XAML-declared controls; they are unusable before this runs.
            InitializeComponent();
        }

    }
}
