/*
 * Page for posting an outgoing transfer: each constructor builds a TransferOutPostViewModel from
 * whatever transfer data it gets (header with detail lines, header only, or nothing) and makes it
 * the binding context, and the back button closes the page as a modal.
 */
using System.Collections.Generic;
using LorroTix.Pupup;
using LorroTix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.TransferOut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferOutPostView : ContentPage
    {

        public TransferOutPostView(Transfers_FormsSales_Transfer_M transfers, List<Transfers_FormsSales_Transfer_D> transfers_D)
        {
            // Builds the XAML elements first, so their bindings attach to the view model assigned
            // next.
            InitializeComponent();

            BindingContext = new TransferOutPostViewModel(transfers, transfers_D);
        }

        public TransferOutPostView(Transfers_FormsSales_Transfer_M transfers)
        {
            InitializeComponent();

            BindingContext = new TransferOutPostViewModel(transfers);
        }

        public TransferOutPostView()
        {
            InitializeComponent();

            BindingContext = new TransferOutPostViewModel();
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the default back navigation does not
        /// also run; the modal pop is started but not awaited.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.PopModalAsync();
            return true;
        }
    }
}
