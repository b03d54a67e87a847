/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in compiled XAML.
 */
using Autofac;

using LorroTix.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerPaymentDetailPostView : ContentPage
    {
        public CustomerPaymentDetailPostView()
        {
            // Builds the page's XAML-defined controls, which must exist before any code touches
            // them.
            InitializeComponent();
        }
    }
}
