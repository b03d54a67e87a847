/*
 * Backs a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecurringInvoiceListView : ContentPage
    {
        public RecurringInvoiceListView()
        {
            // Builds the page's content from its XAML.
            InitializeComponent();
        }
    }
}
