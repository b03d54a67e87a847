/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalEntryDetailFormView : ContentPage
    {
        public JournalEntryDetailFormView()
        {
            // The controls declared in the XAML do not exist until this call creates them.
            InitializeComponent();
        }
    }
}
