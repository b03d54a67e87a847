using System;

namespace LorroTix.Models
{
    public class Company : LorroTix.SQLLIteDB.Entity.Company
    {
        private Country country;

        public Country Country
        {
            get { return country; }
            set { SetProperty(ref country, value); }
        }

        private Currency currency;

        public Currency Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }

        private string currencyCode;

        public string CurrencyCode
        {
            get { return currencyCode; }
            set { SetProperty(ref currencyCode, value); }
        }

        private int customerPaymentPdfTemplate;

        public int CustomerPaymentPdfTemplate
        {
            get { return customerPaymentPdfTemplate; }
            set { SetProperty(ref customerPaymentPdfTemplate, value); }
        }

        private int purchaseInvoicePdfTemplate;

        public int PurchaseInvoicePdfTemplate
        {
            get { return purchaseInvoicePdfTemplate; }
            set { SetProperty(ref purchaseInvoicePdfTemplate, value); }
        }

        private int purchaseOrderPdfTemplate;

        public int PurchaseOrderPdfTemplate
        {
            get { return purchaseOrderPdfTemplate; }
            set { SetProperty(ref purchaseOrderPdfTemplate, value); }
        }

        private int saleDeliveryPdfTemplate;

        public int SaleDeliveryPdfTemplate
        {
            get { return saleDeliveryPdfTemplate; }
            set { SetProperty(ref saleDeliveryPdfTemplate, value); }
        }

        private int saleInvoicePdfTemplate;

        public int SaleInvoicePdfTemplate
        {
            get { return saleInvoicePdfTemplate; }
            set { SetProperty(ref saleInvoicePdfTemplate, value); }
        }

        private int saleOrderPdfTemplate;

        public int SaleOrderPdfTemplate
        {
            get { return saleOrderPdfTemplate; }
            set { SetProperty(ref saleOrderPdfTemplate, value); }
        }

        private int saleQuotationPdfTemplate;

        public int SaleQuotationPdfTemplate
        {
            get { return saleQuotationPdfTemplate; }
            set { SetProperty(ref saleQuotationPdfTemplate, value); }
        }

        private int saleReturnPdfTemplate;

        public int SaleReturnPdfTemplate
        {
            get { return saleReturnPdfTemplate; }
            set { SetProperty(ref saleReturnPdfTemplate, value); }
        }

        private Timezone timezone;

        public Timezone Timezone
        {
            get { return timezone; }
            set { SetProperty(ref timezone, value); }
        }

        private int vendorPaymentPdfTemplate;

        public int VendorPaymentPdfTemplate
        {
            get { return vendorPaymentPdfTemplate; }
            set { SetProperty(ref vendorPaymentPdfTemplate, value); }
        }
    }
}
