/*
 * Each time the sale invoice list page appears, it builds its XAML layout and binds a newly
 * created view model.
 */
using LorroTix.Behaviors;
using LorroTix.ViewModels;
using System.ComponentModel;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class SaleInvoiceListView : ContentPage
    {
        protected override void OnAppearing()
        {
            InitializeComponent();
            base.OnAppearing();

            // The view model is created again on every appearance, replacing the one bound before.
            SaleInvoiceListViewModel viewModel = new SaleInvoiceListViewModel();
            BindingContext = viewModel;
        }
    }
}
