/*
 * A customer payment as a form edits it: header data, payment lines in CustomerPaymentDetails,
 * attachments, and the adjustment, settlement and settled-entry lists. Every property goes through
 * BaseModel's SetProperty, so a bound page updates on each assignment. Items added to an
 * ObservableCollection notify through the collection, while changes inside the plain Lists raise
 * nothing. All collection properties start null until assigned. CustomerId is the one property
 * here with a validation rule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class CustomerPayment : BaseModel
    {
        private decimal amount;

        public decimal Amount
        {
            get { return amount; }
            set { SetProperty(ref amount, value); }
        }

        /// <summary>
        /// Assigning the same collection instance again raises no notification, because SetProperty
        /// compares values with object.Equals.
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

        /// <summary>
        /// This CurrencyCode hides BaseModel's property of the same name and uses its own field.
        /// Code that reads the model typed as BaseModel gets the base value, not this one.
        /// </summary>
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
        /// Customer and CustomerId are set independently, as are Currency and CurrencyId. Keeping
        /// each pair in step is left to callers.
        /// </summary>
        private Contact customer;

        public Contact Customer
        {
            get { return customer; }
            set { SetProperty(ref customer, value); }
        }

        private int customerId;

        /// <summary>
        /// The range starts at 1, so the default 0 fails with "Customer is required." A customer
        /// must be picked before ValidateProperties passes.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Customer is required.")]
        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        private List<CustomerPaymentAdjustment> customerPaymentAdjustments;

        public List<CustomerPaymentAdjustment> CustomerPaymentAdjustments
        {
            get { return customerPaymentAdjustments; }
            set { SetProperty(ref customerPaymentAdjustments, value); }
        }

        private ObservableCollection<CustomerPaymentDetail> customerPaymentDetails;

        public ObservableCollection<CustomerPaymentDetail> CustomerPaymentDetails
        {
            get { return customerPaymentDetails; }
            set { SetProperty(ref customerPaymentDetails, value); }
        }

        private List<CustomerPaymentSettlementDetail> customerPaymentSettlementDetails;

        public List<CustomerPaymentSettlementDetail> CustomerPaymentSettlementDetails
        {
            get { return customerPaymentSettlementDetails; }
            set { SetProperty(ref customerPaymentSettlementDetails, value); }
        }

        private List<CustomerSingleSettledEntryItem> customerSingleSettledEntryItems;

        public List<CustomerSingleSettledEntryItem> CustomerSingleSettledEntryItems
        {
            get { return customerSingleSettledEntryItems; }
            set { SetProperty(ref customerSingleSettledEntryItems, value); }
        }

        /// <summary>
        /// Date holds DateTime.MinValue until it is set.
        /// </summary>
        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        /// <summary>
        /// ExchangeRate starts at 0 and has no validation rule, so any value passes
        /// ValidateProperties.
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
        /// MasterGroupId is nullable, so having no group is a valid state. The MasterGroup object
        /// is set separately.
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

        /// <summary>
        /// Status holds the enum's zero value until it is set.
        /// </summary>
        private CustomerPaymentStatus status;

        public CustomerPaymentStatus Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        /// <summary>
        /// Amount, TotalAmount and TotalAmountInForgienCurrency are separate stored values. None of
        /// them is computed here from the payment lines, from the others or from ExchangeRate.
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
    }
}
