/*
 * Code-behind for a compiled XAML page whose constructor only loads its markup through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.InternetConnectivityIssue
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InternetConnectivityIssue : ContentPage
    {
        public InternetConnectivityIssue()
        {
            InitializeComponent();
        }
    }
}
