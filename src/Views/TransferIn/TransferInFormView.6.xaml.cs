/*
 * Gives a Xamarin.Forms content page whose layout comes from compiled XAML markup.
 */
using LorroTix.Models;
using LorroTix.ViewModels;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;

namespace LorroTix.Views.TransferIn
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TransferInFormView : ContentPage
    {
        public TransferInFormView()
        {
            // Builds the page's controls from the XAML, so elements named there exist only after
            // this call.
            InitializeComponent();
        }
    }
}
