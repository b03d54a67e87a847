/*
 * Sets up a payment-posting page: after the XAML builds the page, its two grids sort their
 * due-date and invoice-date columns through DateComparer, and one toolbar item is removed
 * depending on the platform.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Syncfusion.SfDataGrid.XForms;
using LorroTix.Models;

namespace LorroTix.Views
{
    public partial class CustomerPaymentPostView : ContentPage
    {
        public CustomerPaymentPostView()
        {
            InitializeComponent();

            // Each comparer is keyed by property name, so only these two columns use DateComparer.
            PaymentAppliedGrid.SortComparers.Add(new SortComparer
            {
                PropertyName = "DUE_DATE",
                Comparer = new DateComparer()
            });
            PaymentAppliedGrid.SortComparers.Add(new SortComparer
            {
                PropertyName = "INVOICE_DATE",
                Comparer = new DateComparer()
            });
            CreditsGrid.SortComparers.Add(new SortComparer
            {
                PropertyName = "DUE_DATE",
                Comparer = new DateComparer()
            });
            CreditsGrid.SortComparers.Add(new SortComparer
            {
                PropertyName = "INVOICE_DATE",
                Comparer = new DateComparer()
            });

            // The count checks keep RemoveAt in range; Android drops the first item, iOS the
            // second, and other platforms keep all.
            if ( this.ToolbarItems.Count > 0 && Device.RuntimePlatform == Device.Android )
                this.ToolbarItems.RemoveAt(0);
            else if ( this.ToolbarItems.Count > 1 && Device.RuntimePlatform == Device.iOS )
                this.ToolbarItems.RemoveAt(1);
        }

        /// <summary>
        /// Hands back DateComparer whatever column raised the event.
        /// </summary>
        void SfDataGrid_SortComparers(object sender, Syncfusion.SfDataGrid.XForms.SortComparersEventArgs e)
        {
            e.Comparer = new DateComparer();
        }
    }
}
