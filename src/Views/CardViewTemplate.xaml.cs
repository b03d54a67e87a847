/*
 * Code-behind for a Xamarin.Forms view whose layout is compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardViewTemplate : ContentView
    {
        public CardViewTemplate()
        {
            // Loads the XAML-defined content into this view.
            InitializeComponent();
        }
    }
}
