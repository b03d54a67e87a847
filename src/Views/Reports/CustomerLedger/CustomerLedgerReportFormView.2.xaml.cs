/*
 * Builds the customer ledger report form page, binding it to a view model created from the page's
 * navigation and passing the full-screen dialog to a popup button.
 */
using LorroTix.ViewModels.Reports.CustomerLedger;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LorroTix.Views.Reports.CustomerLedger
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerLedgerReportFormView : ContentPage
    {
        public CustomerLedgerReportFormView()
        {
            // Must run first, because fullScreenPopupButton and FullScreenDialog come from the
            // XAML and are unset until this call.
            InitializeComponent();
            var CustomerLedgerReportFormviewModel = CustomerLedgerReportFormViewModel.CreateInstance(Navigation);
            BindingContext = CustomerLedgerReportFormviewModel;

            // The button's bound command receives the dialog element itself as its parameter.
            fullScreenPopupButton.CommandParameter = FullScreenDialog;

        }

    }
}
