using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyFormView: ContentPage
    {
        public CompanyFormView()
        {
            // Builds the compiled XAML tree; named controls are null before this.
            InitializeComponent();
        }
    }
}
