/*
 * Extends the stored Company entity with its country, its time zone and a Currency object that
 * hides the base member. It also holds one int per document type that chooses that document's PDF
 * template.
 */
using System;

namespace LorroTix.Models
{
    public class Company : LorroTix.SQLLIteDB.Entity.Company
    {
        public Country Country { get; set; }

        public new Currency Currency { get; set; }

        public string CurrencyCode { get; set; }

        /// <summary>
        /// The template values are plain ints with no range check here.
        /// </summary>
        public int CustomerPaymentPdfTemplate { get; set; }

        public int PurchaseInvoicePdfTemplate { get; set; }

        public int PurchaseOrderPdfTemplate { get; set; }

        public int SaleDeliveryPdfTemplate { get; set; }

        public int SaleInvoicePdfTemplate { get; set; }

        public int SaleOrderPdfTemplate { get; set; }

        public int SaleQuotationPdfTemplate { get; set; }

        public int SaleReturnPdfTemplate { get; set; }

        public Timezone Timezone { get; set; }

        public int VendorPaymentPdfTemplate { get; set; }
    }
}
