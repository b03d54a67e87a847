/*
 * Content page whose layout is declared in XAML, compiled at build time, and built by
 * InitializeComponent in the constructor.
 */
using LorroTix.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterGroupListView : ContentPage
    {
        public MasterGroupListView()
        {
            InitializeComponent();
        }
    }
}
