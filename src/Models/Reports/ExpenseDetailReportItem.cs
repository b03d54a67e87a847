/*
 * Holds one expense line for the expense detail report, with names already resolved for branch,
 * contact, account and expense account. Most properties set their value through the inherited
 * SetProperty. The two detail-group lists are plain auto-properties, and only NetAmount has a
 * formatted twin built with the inherited CurrencyCode.
 */
using System;
using LorroTix.Enumerations;

namespace LorroTix.Models.Reports
{
    /// <summary>
    /// One expense line.
    /// </summary>
    public class ExpenseDetailReportItem : BaseModel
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

        /// <summary>
        /// Not nullable, unlike the dates in the other report rows; an unset row reads
        /// DateTime.MinValue, not null.
        /// </summary>
        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        private string expenseNumber;

        public string ExpenseNumber
        {
            get { return expenseNumber; }
            set { SetProperty(ref expenseNumber, value); }
        }

        private string contactName;

        public string ContactName
        {
            get { return contactName; }
            set { SetProperty(ref contactName, value); }
        }

        private string accountName;

        public string AccountName
        {
            get { return accountName; }
            set { SetProperty(ref accountName, value); }
        }

        private string expenseAccountName;

        public string ExpenseAccountName
        {
            get { return expenseAccountName; }
            set { SetProperty(ref expenseAccountName, value); }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        private ExpenseStatus? status;

        public ExpenseStatus? Status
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

        /// <summary>
        /// GrossAmount and NetAmount are stored independently; nothing here derives one from the
        /// other or from the tax text.
        /// </summary>
        private decimal grossAmount;

        public decimal GrossAmount
        {
            get { return grossAmount; }
            set { SetProperty(ref grossAmount, value); }
        }

        /// <summary>
        /// A display string, not a rate; no amount in this class is calculated from it.
        /// </summary>
        private string taxWithAbbreviation;

        public string TaxWithAbbreviation
        {
            get { return taxWithAbbreviation; }
            set { SetProperty(ref taxWithAbbreviation, value); }
        }

        /// <summary>
        /// These two auto-properties bypass SetProperty, unlike the rest of the class, so assigning
        /// them does not go through the base class path.
        /// </summary>
        public string DetailGroupAList { get; set; }
        public string DetailGroupBList { get; set; }

        private decimal netAmount;

        public decimal NetAmount
        {
            get { return netAmount; }
            set { SetProperty(ref netAmount, value); }
        }

        /// <summary>
        /// Formats only the net amount, as CurrencyCode, a space and #,0.00. For example, a net
        /// amount of 75.5 with EUR gives EUR 75.50; GrossAmount has no formatted counterpart.
        /// </summary>
        public string NetAmountAndCurrencyCode
        {
            get { return CurrencyCode + " " + netAmount.ToString("#,0.00"); }
        }
    }
}
