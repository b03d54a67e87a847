/*
 * Holds one statement row as six settable values with no computed members. Indent and SortOrder
 * are stored as given, and nothing here orders rows or sums Total.
 */
using System;

namespace LorroTix.Models.Reports
{
    /// <summary>
    /// One row of the profit or loss statement.
    /// </summary>
    public class ProfitOrLossReportItem : BaseModel
    {
        private string accountCode;

        public string AccountCode
        {
            get { return accountCode; }
            set { SetProperty(ref accountCode, value); }
        }

        private string account;

        public string Account
        {
            get { return account; }
            set { SetProperty(ref account, value); }
        }

        private string groupName;

        public string GroupName
        {
            get { return groupName; }
            set { SetProperty(ref groupName, value); }
        }

        private int indent;

        public int Indent
        {
            get { return indent; }
            set { SetProperty(ref indent, value); }
        }

        /// <summary>
        /// A decimal rather than an int, so a value such as 1.5 fits between 1 and 2.
        /// </summary>
        private decimal sortOrder;

        public decimal SortOrder
        {
            get { return sortOrder; }
            set { SetProperty(ref sortOrder, value); }
        }

        /// <summary>
        /// Stored as received; no rounding is applied in this class.
        /// </summary>
        private decimal total;

        public decimal Total
        {
            get { return total; }
            set { SetProperty(ref total, value); }
        }
    }
}
