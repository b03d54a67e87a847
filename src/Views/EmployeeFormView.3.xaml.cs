/*
 * Xamarin.Forms page whose content is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeFormView : ContentPage
    {
        public EmployeeFormView()
        {
            // Loads the XAML-declared controls for this page.
            InitializeComponent();
        }
    }
}
