/*
 * Code-behind for a Xamarin.Forms page whose layout is defined entirely in its compiled XAML.
 */
using LorroTix.Controls;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportListView : ContentPage
    {
        public ReportListView()
        {
            // Builds the controls declared in the XAML, so named elements are usable only after
            // this call.
            InitializeComponent();
        }
    }
}
