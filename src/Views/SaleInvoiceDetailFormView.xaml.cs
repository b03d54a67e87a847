using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleInvoiceDetailFormView : ContentPage
    {
        public SaleInvoiceDetailFormView()
        {
            // Builds the XAML layout; named controls stay null until this runs.
            InitializeComponent();
            // The taxes popup's title (TaxesPopupHeader piece); its content is the tax section in the XAML.
            saleTaxesPopupLayout.PopupView.HeaderTemplate = new DataTemplate(TemplateBuilder);
            // The discount list's rows (DiscountCell piece).
            discountListView.ItemTemplate = new DataTemplate(LoadDiscountItemTemplate);
        }
    }
}
