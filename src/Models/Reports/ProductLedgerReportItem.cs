/*
 * Holds one ledger row as stored values plus two read-only strings that format Quantity and
 * Balance with the unit Symbol. Balance is taken as given, and nothing here adds Quantity to an
 * earlier row.
 */
using System;

namespace LorroTix.Models.Reports
{
    /// <summary>
    /// One stock movement of a product, with the running balance.
    /// </summary>
    public class ProductLedgerReportItem : BaseModel
    {
        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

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

        private string contactName;

        public string ContactName
        {
            get { return contactName; }
            set { SetProperty(ref contactName, value); }
        }

        private string narration;

        public string Narration
        {
            get { return narration; }
            set { SetProperty(ref narration, value); }
        }

        private string warehouseName;

        public string WarehouseName
        {
            get { return warehouseName; }
            set { SetProperty(ref warehouseName, value); }
        }

        private string batchName;

        public string BatchName
        {
            get { return batchName; }
            set { SetProperty(ref batchName, value); }
        }

        private string serialNumber;

        public string SerialNumber
        {
            get { return serialNumber; }
            set { SetProperty(ref serialNumber, value); }
        }

        private decimal quantity;

        public decimal Quantity
        {
            get { return quantity; }
            set { SetProperty(ref quantity, value); }
        }

        /// <summary>
        /// Set from outside like every other field; changing Quantity does not change it.
        /// </summary>
        private decimal balance;

        public decimal Balance
        {
            get { return balance; }
            set { SetProperty(ref balance, value); }
        }

        private string symbol;

        public string Symbol
        {
            get { return symbol; }
            set { SetProperty(ref symbol, value); }
        }

        /// <summary>
        /// Built on every read, with no backing field. The format "#,0.##" groups thousands and
        /// keeps at most two decimals, rounding the rest: 1234.567 with symbol "kg" gives "1,234.57
        /// kg", and 12.00 gives "12 kg". The separators follow the current culture.
        /// </summary>
        public string QuantityAndSymbol
        {
            get { return quantity.ToString("#,0.##") + " " + symbol; }
        }

        /// <summary>
        /// Uses the same format as QuantityAndSymbol. A null Symbol concatenates as empty and
        /// leaves a trailing space, so a balance of -5 gives "-5 ".
        /// </summary>
        public string BalanceAndSymbol
        {
            get { return balance.ToString("#,0.##") + " " + symbol; }
        }
    }
}
