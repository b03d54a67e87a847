/*
 * Holds a purchase invoice: vendor, currency and exchange rate, dates, number and series, status,
 * discount, gross, tax, net and balance amounts, a manual round-off, comments, attachments, an
 * optional master group, an optional purchase receipt link and a collection of detail lines. Every
 * property is backed by a field and written through SetProperty. Linked objects and their ids
 * (Vendor and VendorId, Currency and CurrencyId, MasterGroup and MasterGroupId) are set
 * separately, and no member computes or checks a total. Any agreement between the header amounts
 * and the lines has to be kept by the code that fills them. VendorId is the only member with a
 * validation rule.
 */
using System;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class PurchaseInvoice : BaseModel
    {
        private ObservableCollection<Attachment> attachments;

        /// <summary>
        /// Attachments and the detail collection are not initialised and start null, so they must
        /// be assigned before items are added.
        /// </summary>
        public ObservableCollection<Attachment> Attachments
        {
            get { return attachments; }
            set { SetProperty(ref attachments, value); }
        }

        private decimal balanceAmount;

        /// <summary>
        /// BalanceAmount is a plain decimal that reads 0 until assigned. Nothing in this class
        /// derives it from the net amount.
        /// </summary>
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

        /// <summary>
        /// The currency appears three ways, as the Currency object, CurrencyCode text and
        /// CurrencyId. Changing one does not update the others.
        /// </summary>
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

        private DateTime date;

        /// <summary>
        /// Date and DueDate are non-nullable and read DateTime.MinValue until assigned. Nothing
        /// here orders one before the other.
        /// </summary>
        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        private decimal? discountAmount;

        /// <summary>
        /// Both header discount fields are nullable, so either can be left unset. Nothing here
        /// derives the amount from the percent or the percent from the amount.
        /// </summary>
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

        private decimal exchangeRate;

        /// <summary>
        /// Unlike PurchaseOrder.ExchangeRate, this one has no Range rule, so a default of 0 passes
        /// DataAnnotations validation.
        /// </summary>
        public decimal ExchangeRate
        {
            get { return exchangeRate; }
            set { SetProperty(ref exchangeRate, value); }
        }

        private string exchangeRateMessage;

        /// <summary>
        /// ExchangeRateMessage is free text held beside the rate and is not derived from it here.
        /// </summary>
        public string ExchangeRateMessage
        {
            get { return exchangeRateMessage; }
            set { SetProperty(ref exchangeRateMessage, value); }
        }

        private decimal grossAmount;

        public decimal GrossAmount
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

        private decimal manualRoundOff;

        /// <summary>
        /// ManualRoundOff is a plain decimal that reads 0 until set, and no amount here folds it in
        /// automatically.
        /// </summary>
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

        /// <summary>
        /// NetAmount and NetInForgienCurrency are nullable on the invoice, while GrossAmount and
        /// TaxAmount are not, so readers of the net values must handle null. PurchaseOrder declares
        /// its net values non-nullable, so copying from an order always yields a value.
        /// </summary>
        public decimal? NetAmount
        {
            get { return netAmount; }
            set { SetProperty(ref netAmount, value); }
        }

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

        private ObservableCollection<PurchaseInvoiceDetail> purchaseInvoiceDetails;

        public ObservableCollection<PurchaseInvoiceDetail> PurchaseInvoiceDetails
        {
            get { return purchaseInvoiceDetails; }
            set { SetProperty(ref purchaseInvoiceDetails, value); }
        }

        private int? purchaseReceiptId;

        /// <summary>
        /// PurchaseReceiptId is nullable, so an invoice can stand with no receipt link, in which
        /// case the id is null rather than 0.
        /// </summary>
        public int? PurchaseReceiptId
        {
            get { return purchaseReceiptId; }
            set { SetProperty(ref purchaseReceiptId, value); }
        }

        private string quantityCalculation;

        /// <summary>
        /// QuantityCalculation is a string that also appears on each detail line. Nothing here
        /// copies the header value down to the lines.
        /// </summary>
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

        private string series;

        public string Series
        {
            get { return series; }
            set { SetProperty(ref series, value); }
        }

        private PurchaseInvoiceStatus status;

        /// <summary>
        /// Status is a PurchaseInvoiceStatus enum and holds the enum's zero value until assigned.
        /// </summary>
        public PurchaseInvoiceStatus Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        private decimal taxAmount;

        /// <summary>
        /// TaxAmount is non-nullable here, reading 0 until set, whereas PurchaseOrder.TaxAmount is
        /// nullable.
        /// </summary>
        public decimal TaxAmount
        {
            get { return taxAmount; }
            set { SetProperty(ref taxAmount, value); }
        }

        private Contact vendor;

        public Contact Vendor
        {
            get { return vendor; }
            set { SetProperty(ref vendor, value); }
        }

        private int vendorId;

        /// <summary>
        /// Under DataAnnotations validation, the default VendorId of 0 is outside 1..int.MaxValue
        /// and reports "Vendor is required."; an id of 12 passes. Only the key is checked, so
        /// setting Vendor without VendorId still fails.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Vendor is required.")]
        public int VendorId
        {
            get { return vendorId; }
            set { SetProperty(ref vendorId, value); }
        }
    }
}
