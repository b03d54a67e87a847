/*
 * Holds a ledger row as a bindable model: date, branch, contact, reference, narration, debit,
 * credit and balance, each written through SetProperty from BaseModel. It also exposes two
 * read-only rounded views of the debit and credit figures.
 */
using System;

namespace LorroTix.Models.Reports
{
    /// <summary>
    /// One line of an account ledger.
    /// </summary>
    public class AccountLedgerReportItem : BaseModel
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

        private string reference;

        public string Reference
        {
            get { return reference; }
            set { SetProperty(ref reference, value); }
        }

        private string narration;

        public string Narration
        {
            get { return narration; }
            set { SetProperty(ref narration, value); }
        }

        private decimal debit;

        public decimal Debit
        {
            get { return debit; }
            set { SetProperty(ref debit, value); }
        }

        private decimal credit;

        public decimal Credit
        {
            get { return credit; }
            set { SetProperty(ref credit, value); }
        }

        private decimal balance;

        /// <summary>
        /// Stored as given. Nothing here adds Debit or subtracts Credit to produce it.
        /// </summary>
        public decimal Balance
        {
            get { return balance; }
            set { SetProperty(ref balance, value); }
        }

        /// <summary>
        /// Reads the debit field and rounds it to two places with decimal.Round, which uses
        /// banker's rounding by default, so 12.345 becomes 12.34 and 12.355 becomes 12.36. Having
        /// no setter, it is recomputed on each read.
        /// </summary>
        public decimal RoundDebit
        {
            get { return decimal.Round(debit, 2); }
        }

        /// <summary>
        /// Applies the same rounding to credit, so a credit of 0.125 shows as 0.12, not 0.13.
        /// </summary>
        public decimal RoundCredit
        {
            get { return decimal.Round(credit, 2); }
        }
    }
}
