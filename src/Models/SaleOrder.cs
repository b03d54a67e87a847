/*
 * Holds a sale order header: customer, currency details and exchange rate, order and delivery
 * dates, money totals, status, counts of related deliveries and invoices, and the order lines in
 * SaleOrderDetails. Every property writes through the inherited SetProperty with its backing field
 * passed by reference. Validation attributes sit only on CustomerId and ExchangeRate, and they
 * apply only when a DataAnnotations validator runs. Totals are stored fields that no getter
 * derives from one another.
 */
using System;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class SaleOrder : BaseModel
    {
        /// <summary>
        /// Attachments and SaleOrderDetails are ObservableCollection, so item changes raise
        /// CollectionChanged. SetProperty runs only when a whole collection is replaced.
        /// </summary>
        private ObservableCollection<Attachment> attachments;

        public ObservableCollection<Attachment> Attachments
        {
            get { return attachments; }
            set { SetProperty(ref attachments, value); }
        }

        private string comments;

        public string Comments
        {
            get { return comments; }
            set { SetProperty(ref comments, value); }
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

        private int currencyId;

        public int CurrencyId
        {
            get { return currencyId; }
            set { SetProperty(ref currencyId, value); }
        }

        /// <summary>
        /// Currency, CurrencyCode, CurrencyId and CurrencySymbol are four independent fields, and
        /// setting one does not fill the others.
        /// </summary>
        private string currencySymbol;

        public string CurrencySymbol
        {
            get { return currencySymbol; }
            set { SetProperty(ref currencySymbol, value); }
        }

        private Contact customer;

        public Contact Customer
        {
            get { return customer; }
            set { SetProperty(ref customer, value); }
        }

        private int customerId;

        /// <summary>
        /// The default 0 fails this Range with "Customer is required.", while any id from 1 upward
        /// passes.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Customer is required.")]
        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        /// <summary>
        /// DeliveriesCount and InvoicesCount are stored numbers, not counted from any collection
        /// here, so they change only when assigned.
        /// </summary>
        private int deliveriesCount;

        public int DeliveriesCount
        {
            get { return deliveriesCount; }
            set { SetProperty(ref deliveriesCount, value); }
        }

        /// <summary>
        /// DeliveryDate, like Date, reads DateTime.MinValue until set, and nothing orders it
        /// against Date.
        /// </summary>
        private DateTime deliveryDate;

        public DateTime DeliveryDate
        {
            get { return deliveryDate; }
            set { SetProperty(ref deliveryDate, value); }
        }

        private decimal? discountAmount;

        public decimal? DiscountAmount
        {
            get { return discountAmount; }
            set { SetProperty(ref discountAmount, value); }
        }

        private decimal? discountPercent;

        public decimal? DiscountPercent
        {
            get { return discountPercent; }
            set { SetProperty(ref discountPercent, value); }
        }

        private decimal exchangeRate;

        /// <summary>
        /// The Range uses double bounds, so the decimal is compared as a double. The default 0
        /// fails, and so does 0.00005, while 0.0001 and 83.5 pass.
        /// </summary>
        [Range(0.0001, double.MaxValue, ErrorMessage = "Exchange rate is required.")]
        public decimal ExchangeRate
        {
            get { return exchangeRate; }
            set { SetProperty(ref exchangeRate, value); }
        }

        private string exchangeRateMessage;

        public string ExchangeRateMessage
        {
            get { return exchangeRateMessage; }
            set { SetProperty(ref exchangeRateMessage, value); }
        }

        /// <summary>
        /// GrossAmount, DiscountAmount, TaxAmount and NetAmount are nullable, so unset totals read
        /// null.
        /// </summary>
        private decimal? grossAmount;

        public decimal? GrossAmount
        {
            get { return grossAmount; }
            set { SetProperty(ref grossAmount, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private int invoicesCount;

        public int InvoicesCount
        {
            get { return invoicesCount; }
            set { SetProperty(ref invoicesCount, value); }
        }

        private MasterGroup masterGroup;

        public MasterGroup MasterGroup
        {
            get { return masterGroup; }
            set { SetProperty(ref masterGroup, value); }
        }

        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        private decimal? netAmount;

        public decimal? NetAmount
        {
            get { return netAmount; }
            set { SetProperty(ref netAmount, value); }
        }

        /// <summary>
        /// NetInForgienCurrency is stored on its own and is not computed from NetAmount and
        /// ExchangeRate.
        /// </summary>
        private decimal? netInForgienCurrency;

        public decimal? NetInForgienCurrency
        {
            get { return netInForgienCurrency; }
            set { SetProperty(ref netInForgienCurrency, value); }
        }

        private string number;

        public string Number
        {
            get { return number; }
            set { SetProperty(ref number, value); }
        }

        private string quantityCalculation;

        public string QuantityCalculation
        {
            get { return quantityCalculation; }
            set { SetProperty(ref quantityCalculation, value); }
        }

        private string reference;

        public string Reference
        {
            get { return reference; }
            set { SetProperty(ref reference, value); }
        }

        private ObservableCollection<SaleOrderDetail> saleOrderDetails;

        public ObservableCollection<SaleOrderDetail> SaleOrderDetails
        {
            get { return saleOrderDetails; }
            set { SetProperty(ref saleOrderDetails, value); }
        }

        /// <summary>
        /// SaleQuotationId is a non-nullable int and reads 0 until assigned.
        /// </summary>
        private int saleQuotationId;

        public int SaleQuotationId
        {
            get { return saleQuotationId; }
            set { SetProperty(ref saleQuotationId, value); }
        }

        private string series;

        public string Series
        {
            get { return series; }
            set { SetProperty(ref series, value); }
        }

        /// <summary>
        /// Status is an enum, so a new order holds the value whose underlying number is 0.
        /// </summary>
        private SaleOrderStatus status;

        public SaleOrderStatus Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        private decimal? taxAmount;

        public decimal? TaxAmount
        {
            get { return taxAmount; }
            set { SetProperty(ref taxAmount, value); }
        }
    }
}
