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
            // Cancel is offered only inside the main screen (the menu's Add New Company); after
            // sign-up the form is the only way on.
            if (!(Application.Current.MainPage is MainView))
                ToolbarItems.Clear();
        }
    }
}
