/*
 * Holds a sale invoice header: customer and account, currency and exchange rate, invoice and due
 * dates, money totals, payment fields, status, and ids of a related order, quotation and delivery,
 * with the invoice lines in SaleInvoiceDetails. Each property writes through the inherited
 * SetProperty with its backing field passed by reference. Each getter returns its stored field
 * unchanged, so whatever fills the totals must keep gross, discount, tax, net and balance figures
 * consistent. CustomerId is the only member that carries a validation attribute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class SaleInvoice : BaseModel
    {
        /// <summary>
        /// Account and AccountId are stored independently. Setting the object does not fill the id,
        /// and setting the id does not fill the object.
        /// </summary>
        private Account account;

        public Account Account
        {
            get { return account; }
            set { SetProperty(ref account, value); }
        }

        private int accountId;

        public int AccountId
        {
            get { return accountId; }
            set { SetProperty(ref accountId, value); }
        }

        /// <summary>
        /// Attachments and SaleInvoiceDetails are ObservableCollection, which raises
        /// CollectionChanged when items are added or removed. SetProperty runs only when the whole
        /// collection is replaced, not when its contents change. Either collection is null until
        /// assigned.
        /// </summary>
        private ObservableCollection<Attachment> attachments;

        public ObservableCollection<Attachment> Attachments
        {
            get { return attachments; }
            set { SetProperty(ref attachments, value); }
        }

        /// <summary>
        /// BalanceAmount and ReceivedAmount are non-nullable and read 0 when unset. No getter
        /// computes the balance from NetAmount and ReceivedAmount.
        /// </summary>
        private decimal balanceAmount;

        public decimal BalanceAmount
        {
            get { return balanceAmount; }
            set { SetProperty(ref balanceAmount, value); }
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

        private Contact customer;

        public Contact Customer
        {
            get { return customer; }
            set { SetProperty(ref customer, value); }
        }

        private int customerId;

        /// <summary>
        /// Range(1, int.MaxValue) makes the default 0 fail with "Customer is required.", while any
        /// positive id such as 42 passes. The check applies only when a DataAnnotations validator
        /// runs. It does not look at the Customer object.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Customer is required.")]
        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        /// <summary>
        /// Date and DueDate are non-nullable and read DateTime.MinValue until set. Nothing here
        /// requires DueDate to fall on or after Date.
        /// </summary>
        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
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

        private DateTime dueDate;

        public DateTime DueDate
        {
            get { return dueDate; }
            set { SetProperty(ref dueDate, value); }
        }

        /// <summary>
        /// ExchangeRate has no Range attribute on the invoice, so the default 0 passes attribute
        /// validation. SaleOrder's ExchangeRate does carry a Range attribute.
        /// </summary>
        private decimal exchangeRate;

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
        /// GrossAmount, DiscountAmount, TaxAmount and NetAmount are nullable, so an unset total
        /// reads null rather than 0. Callers summing them must handle null.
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

        private bool isPosInvoice;

        public bool IsPosInvoice
        {
            get { return isPosInvoice; }
            set { SetProperty(ref isPosInvoice, value); }
        }

        /// <summary>
        /// ManualRoundOff and ShippingCharges are stored as given. No getter adds them into
        /// NetAmount.
        /// </summary>
        private decimal manualRoundOff;

        public decimal ManualRoundOff
        {
            get { return manualRoundOff; }
            set { SetProperty(ref manualRoundOff, value); }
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
        /// NetInForgienCurrency is its own field. No getter derives it from NetAmount and
        /// ExchangeRate, so it changes only when assigned.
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

        private string paymentReference;

        public string PaymentReference
        {
            get { return paymentReference; }
            set { SetProperty(ref paymentReference, value); }
        }

        private decimal receivedAmount;

        public decimal ReceivedAmount
        {
            get { return receivedAmount; }
            set { SetProperty(ref receivedAmount, value); }
        }

        private string reference;

        public string Reference
        {
            get { return reference; }
            set { SetProperty(ref reference, value); }
        }

        /// <summary>
        /// SaleDeliveries is a plain List, which raises no collection-change events when items are
        /// added or removed, unlike the ObservableCollection members of this class.
        /// </summary>
        private List<SaleDelivery> saleDeliveries;

        public List<SaleDelivery> SaleDeliveries
        {
            get { return saleDeliveries; }
            set { SetProperty(ref saleDeliveries, value); }
        }

        /// <summary>
        /// SaleDeliveryId, SaleOrderId and SaleQuotationId are non-nullable ints and read 0 until
        /// assigned.
        /// </summary>
        private int saleDeliveryId;

        public int SaleDeliveryId
        {
            get { return saleDeliveryId; }
            set { SetProperty(ref saleDeliveryId, value); }
        }

        private ObservableCollection<SaleInvoiceDetail> saleInvoiceDetails;

        public ObservableCollection<SaleInvoiceDetail> SaleInvoiceDetails
        {
            get { return saleInvoiceDetails; }
            set { SetProperty(ref saleInvoiceDetails, value); }
        }

        private int saleOrderId;

        public int SaleOrderId
        {
            get { return saleOrderId; }
            set { SetProperty(ref saleOrderId, value); }
        }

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

        private decimal shippingCharges;

        public decimal ShippingCharges
        {
            get { return shippingCharges; }
            set { SetProperty(ref shippingCharges, value); }
        }

        /// <summary>
        /// Status is an enum, so an unset invoice holds the value whose underlying number is 0.
        /// </summary>
        private SaleInvoiceStatus status;

        public SaleInvoiceStatus Status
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
