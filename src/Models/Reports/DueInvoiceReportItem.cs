/*
 * Holds one open sale invoice row for reporting, keeping document-currency and home-currency
 * figures side by side in separate fields. Every setter goes through the inherited SetProperty.
 * The class derives nothing from its dates or amounts; it only formats three document-currency
 * amounts with the inherited CurrencyCode.
 */
using System;
using LorroTix.Enumerations;

namespace LorroTix.Models.Reports
{
    /// <summary>
    /// One sale invoice with an open balance, in its own and in the home currency.
    /// </summary>
    public class DueInvoiceReportItem : BaseModel
    {
        private int branchId;

        public int BranchId
        {
            get { return branchId; }
            set { SetProperty(ref branchId, value); }
        }

        private string branchName;

        public string BranchName
        {
            get { return branchName; }
            set { SetProperty(ref branchName, value); }
        }

        private string customerName;

        public string CustomerName
        {
            get { return customerName; }
            set { SetProperty(ref customerName, value); }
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

        private DateTime? date;

        public DateTime? Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        private DateTime? dueDate;

        public DateTime? DueDate
        {
            get { return dueDate; }
            set { SetProperty(ref dueDate, value); }
        }

        /// <summary>
        /// Nullable, so an invoice with no payment yet can carry null here.
        /// </summary>
        private DateTime? lastPaidDate;

        public DateTime? LastPaidDate
        {
            get { return lastPaidDate; }
            set { SetProperty(ref lastPaidDate, value); }
        }

        /// <summary>
        /// Set by whoever fills the row. Nothing here computes it from Date, DueDate or
        /// LastPaidDate, so changing a date alone leaves PassedDays unchanged.
        /// </summary>
        private int passedDays;

        public int PassedDays
        {
            get { return passedDays; }
            set { SetProperty(ref passedDays, value); }
        }

        private SaleInvoiceStatus? status;

        public SaleInvoiceStatus? Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        private string masterGroupName;

        public string MasterGroupName
        {
            get { return masterGroupName; }
            set { SetProperty(ref masterGroupName, value); }
        }

        private decimal netAmount;

        public decimal NetAmount
        {
            get { return netAmount; }
            set { SetProperty(ref netAmount, value); }
        }

        /// <summary>
        /// The home-currency amounts are never used by the formatted strings below. Those strings
        /// read only netAmount, paidAmount and balance, so NetAmountHome and PaidAmountHome never
        /// appear beside CurrencyCode.
        /// </summary>
        private decimal netAmountHome;

        public decimal NetAmountHome
        {
            get { return netAmountHome; }
            set { SetProperty(ref netAmountHome, value); }
        }

        private decimal paidAmount;

        public decimal PaidAmount
        {
            get { return paidAmount; }
            set { SetProperty(ref paidAmount, value); }
        }

        private decimal paidAmountHome;

        public decimal PaidAmountHome
        {
            get { return paidAmountHome; }
            set { SetProperty(ref paidAmountHome, value); }
        }

        /// <summary>
        /// Stored, not computed; this class does not enforce that Balance equals NetAmount minus
        /// PaidAmount, and it keeps no home-currency balance.
        /// </summary>
        private decimal balance;

        public decimal Balance
        {
            get { return balance; }
            set { SetProperty(ref balance, value); }
        }

        /// <summary>
        /// Uses the #,0.00 format: a net amount of 980 with CurrencyCode EUR reads EUR 980.00, and
        /// 1500000 reads EUR 1,500,000.00 under comma grouping.
        /// </summary>
        public string NetAmountAndCurrencyCode
        {
            get { return CurrencyCode + " " + netAmount.ToString("#,0.00"); }
        }

        public string PaidAmountAndCurrencyCode
        {
            get { return CurrencyCode + " " + paidAmount.ToString("#,0.00"); }
        }

        /// <summary>
        /// Same layout over the stored balance; a balance of 0 reads as the code followed by 0.00.
        /// </summary>
        public string BalanceAndCurrencyCode
        {
            get { return CurrencyCode + " " + balance.ToString("#,0.00"); }
        }
    }
}
