/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using LorroTix.Behaviors;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JournalEntryFormView : ContentPage
    {
		public JournalEntryFormView()
        {
            // Builds the XAML-declared controls, so they exist only after this call.
            InitializeComponent();
        }
	}
}
