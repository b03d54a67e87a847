/*
 * Code-behind for a sale quotation page: the constructor takes a shared view model as binding
 * context, and each appearance reads it back and sets whether the create-sales-order button shows.
 */
using LorroTix.Services;
using LorroTix.Behaviors;
using LorroTix.Controls;
using LorroTix.Models;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using LorroTix.Views.MasterDetail.CustomerViews;
using Syncfusion.Data;
using Syncfusion.DataSource.Extensions;
using Syncfusion.XForms.TextInputLayout;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleQuotationFormView : ContentPage
    {
        public SaleQuotationFormView()
        {
            InitializeComponent();
            BindingContext = ConstantsRef.ActiveCorpChangedVM.ReceivedPageVM;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The as cast yields null when the context is not a SaleQuotationFormViewModel.
            viewModel = BindingContext as SaleQuotationFormViewModel;

            // Visibility is evaluated again on every appearance, not once in the constructor.
            btnCreateSalesOrder.IsVisible = SecurityView("sales-order", "edit");
        }
    }
}
