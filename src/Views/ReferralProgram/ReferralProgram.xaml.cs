/*
 * Code-behind for a content page whose layout is defined in XAML and compiled at build time.
 */
using LorroTix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.ReferralProgram
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReferralProgram : ContentPage
    {
        public ReferralProgram()
        {
            // Creates the page's elements from its XAML markup; this must run before anything that
            // uses them.
            InitializeComponent();
            new BindableToolbarItem();
        }
    }
}
