/*
 * Holds one sale return row, including a free-text Description, and builds
 * NetAmountAndCurrencyCode on each read from the net amount and the inherited CurrencyCode. Status
 * is a nullable enum, while Date is not nullable.
 */
using System;
using LorroTix.Enumerations;

namespace LorroTix.Models.Reports
{
    /// <summary>
    /// One sale return.
    /// </summary>
    public class SaleReturnReportItem : BaseModel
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

        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        /// <summary>
        /// Nullable, so a row with no status reads null rather than the enum's zero value.
        /// </summary>
        private SaleReturnStatus? status;

        public SaleReturnStatus? Status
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
        /// Stored as given. Nothing here sums it, and rounding happens only in the formatted string
        /// below.
        /// </summary>
        private decimal netAmount;

        public decimal NetAmount
        {
            get { return netAmount; }
            set { SetProperty(ref netAmount, value); }
        }

        /// <summary>
        /// Computed on every read. "#,0.00" fixes two decimals and groups thousands, rounding
        /// beyond that: 987.456 with "EUR" gives "EUR 987.46", and 0 gives "EUR 0.00". The
        /// separators follow the current culture.
        /// </summary>
        public string NetAmountAndCurrencyCode
        {
            get { return CurrencyCode + " " + netAmount.ToString("#,0.00"); }
        }
    }
}
