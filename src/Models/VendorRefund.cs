/*
 * Holds a vendor refund: amount, date, currency with exchange rate, number, series, status and
 * totals. It also holds attachments, refund lines and lists of adjustments, settlement details and
 * single settled entries. Every setter passes through BaseModel's SetProperty. The layout matches
 * VendorPayment member for member but uses refund-specific status, detail, adjustment and
 * settlement types, so values move between the two only by mapping each member.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;

namespace LorroTix.Models
{
    public class VendorRefund : BaseModel
    {
        private decimal amount;

        public decimal Amount
        {
            get { return amount; }
            set { SetProperty(ref amount, value); }
        }

        /// <summary>
        /// Null until assigned. Items added or removed raise the collection's own events rather
        /// than SetProperty.
        /// </summary>
        private ObservableCollection<Attachment> attachments;

        public ObservableCollection<Attachment> Attachments
        {
            get { return attachments; }
            set { SetProperty(ref attachments, value); }
        }

        /// <summary>
        /// Currency, CurrencyCode and CurrencyId are separate fields, and assigning one leaves the
        /// other two untouched.
        /// </summary>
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

        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        /// <summary>
        /// Reads 0 until set, and no amount in this class is converted with it.
        /// </summary>
        private decimal exchangeRate;

        public decimal ExchangeRate
        {
            get { return exchangeRate; }
            set { SetProperty(ref exchangeRate, value); }
        }

        /// <summary>
        /// Stored as text next to ExchangeRate, and never built from it here.
        /// </summary>
        private string exchangeRateMessage;

        public string ExchangeRateMessage
        {
            get { return exchangeRateMessage; }
            set { SetProperty(ref exchangeRateMessage, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private MasterGroup masterGroup;

        public MasterGroup MasterGroup
        {
            get { return masterGroup; }
            set { SetProperty(ref masterGroup, value); }
        }

        /// <summary>
        /// Nullable while CurrencyId and VendorId are not, so a refund may have no master group.
        /// </summary>
        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        private string number;

        public string Number
        {
            get { return number; }
            set { SetProperty(ref number, value); }
        }

        private string series;

        public string Series
        {
            get { return series; }
            set { SetProperty(ref series, value); }
        }

        /// <summary>
        /// Holds the enum's zero value until assigned.
        /// </summary>
        private VendorRefundStatus status;

        public VendorRefundStatus Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        /// <summary>
        /// TotalAmount and TotalAmountInForgienCurrency are independent decimals. This class
        /// derives neither from Amount, the detail lines or ExchangeRate, so each must be set
        /// explicitly.
        /// </summary>
        private decimal totalAmount;

        public decimal TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref totalAmount, value); }
        }

        private decimal totalAmountInForgienCurrency;

        public decimal TotalAmountInForgienCurrency
        {
            get { return totalAmountInForgienCurrency; }
            set { SetProperty(ref totalAmountInForgienCurrency, value); }
        }

        private Contact vendor;

        /// <summary>
        /// Typed as Contact rather than Vendor and assigned separately from VendorId.
        /// </summary>
        public Contact Vendor
        {
            get { return vendor; }
            set { SetProperty(ref vendor, value); }
        }

        private int vendorId;

        public int VendorId
        {
            get { return vendorId; }
            set { SetProperty(ref vendorId, value); }
        }

        private List<VendorRefundAdjustment> vendorRefundAdjustments;

        /// <summary>
        /// Plain Lists, so adding items raises no notification; only swapping a whole list goes
        /// through SetProperty.
        /// </summary>
        public List<VendorRefundAdjustment> VendorRefundAdjustments
        {
            get { return vendorRefundAdjustments; }
            set { SetProperty(ref vendorRefundAdjustments, value); }
        }

        private ObservableCollection<VendorRefundDetail> vendorRefundDetails;

        /// <summary>
        /// Null until assigned, and changes to its items are reported by the collection itself.
        /// </summary>
        public ObservableCollection<VendorRefundDetail> VendorRefundDetails
        {
            get { return vendorRefundDetails; }
            set { SetProperty(ref vendorRefundDetails, value); }
        }

        private List<VendorRefundSettlementDetail> vendorRefundSettlementDetails;

        public List<VendorRefundSettlementDetail> VendorRefundSettlementDetails
        {
            get { return vendorRefundSettlementDetails; }
            set { SetProperty(ref vendorRefundSettlementDetails, value); }
        }

        private List<VendorSingleSettledEntryItem> vendorSingleSettledEntryItems;

        /// <summary>
        /// Shares the VendorSingleSettledEntryItem type with VendorPayment.
        /// </summary>
        public List<VendorSingleSettledEntryItem> VendorSingleSettledEntryItems
        {
            get { return vendorSingleSettledEntryItems; }
            set { SetProperty(ref vendorSingleSettledEntryItems, value); }
        }
    }
}
