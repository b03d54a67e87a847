/*
 * Bindable expense header that holds its lines in ExpenseDetails, its files in Attachments and its
 * money totals as separate stored fields. Every setter passes its backing field by ref to
 * BaseModel's SetProperty. GrossAmount, TaxAmount, NetAmount and NetInForgienCurrency are not
 * derived from the lines or from ExchangeRate here, so whoever edits the lines must recompute and
 * assign them. No member carries a validation attribute.
 */
using System;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;

namespace LorroTix.Models
{
    public class Expense : BaseModel
    {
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
        /// Null until a collection is assigned. Adding or removing attachments changes the
        /// collection itself and does not run this setter; only replacing the whole collection
        /// does.
        /// </summary>
        private ObservableCollection<Attachment> attachments;

        public ObservableCollection<Attachment> Attachments
        {
            get { return attachments; }
            set { SetProperty(ref attachments, value); }
        }

        private Contact contact;

        public Contact Contact
        {
            get { return contact; }
            set { SetProperty(ref contact, value); }
        }

        /// <summary>
        /// Nullable, so an expense may have no contact; ContactId and Contact are set
        /// independently.
        /// </summary>
        private int? contactId;

        public int? ContactId
        {
            get { return contactId; }
            set { SetProperty(ref contactId, value); }
        }

        private Currency currency;

        public Currency Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }

        /// <summary>
        /// Held apart from Currency and CurrencyId, so changing the currency does not refresh this
        /// code.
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

        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        /// <summary>
        /// Stored as given; nothing in this class multiplies or divides the amounts by it, and a
        /// rate of 0 is accepted.
        /// </summary>
        private decimal exchangeRate;

        public decimal ExchangeRate
        {
            get { return exchangeRate; }
            set { SetProperty(ref exchangeRate, value); }
        }

        /// <summary>
        /// Free text kept beside the rate; this class neither sets it nor reads it.
        /// </summary>
        private string exchangeRateMessage;

        public string ExchangeRateMessage
        {
            get { return exchangeRateMessage; }
            set { SetProperty(ref exchangeRateMessage, value); }
        }

        /// <summary>
        /// An ObservableCollection raises CollectionChanged when lines are added or removed, but
        /// the totals on this header do not follow those changes on their own.
        /// </summary>
        private ObservableCollection<ExpenseDetail> expenseDetails;

        public ObservableCollection<ExpenseDetail> ExpenseDetails
        {
            get { return expenseDetails; }
            set { SetProperty(ref expenseDetails, value); }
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

        private decimal netAmount;

        public decimal NetAmount
        {
            get { return netAmount; }
            set { SetProperty(ref netAmount, value); }
        }

        private decimal netInForgienCurrency;

        public decimal NetInForgienCurrency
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

        /// <summary>
        /// Series and Number are separate strings, and neither is generated here.
        /// </summary>
        private string series;

        public string Series
        {
            get { return series; }
            set { SetProperty(ref series, value); }
        }

        /// <summary>
        /// Starts at the ExpenseStatus zero value until a caller assigns a status.
        /// </summary>
        private ExpenseStatus status;

        public ExpenseStatus Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        private decimal taxAmount;

        public decimal TaxAmount
        {
            get { return taxAmount; }
            set { SetProperty(ref taxAmount, value); }
        }
    }
}
