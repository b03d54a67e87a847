/*
 * Code-behind for the sale quotation list page, whose XAML is compiled at build time.
 */
using LorroTix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.ViewModels;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleQuotationListView : ContentPage
    {
        public SaleQuotationListView()
        {
            // Builds the page's controls from its XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
