/*
 * Holds one ledger line as stored values only: a home pair Debit and Credit, a Guest pair
 * DebitGuest and CreditGuest, and a Balance. There are no computed or formatted members, and
 * Balance is taken as given rather than derived from the debits and credits.
 */
using System;

namespace LorroTix.Models.Reports
{
    /// <summary>
    /// One vendor ledger line, in the home and in the vendor's currency (Guest).
    /// </summary>
    public class VendorLedgerReportItem : BaseModel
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

        /// <summary>
        /// The params class has a ShowDetailedNarration flag, but this row carries both narrations
        /// either way.
        /// </summary>
        private string detailedNarration;

        public string DetailedNarration
        {
            get { return detailedNarration; }
            set { SetProperty(ref detailedNarration, value); }
        }

        /// <summary>
        /// Debit and Credit are separate fields, so a line may carry both; the net of a line is not
        /// computed here.
        /// </summary>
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

        /// <summary>
        /// The Guest pair is stored independently of Debit and Credit, and no rate links them in
        /// this class.
        /// </summary>
        private decimal debitGuest;

        public decimal DebitGuest
        {
            get { return debitGuest; }
            set { SetProperty(ref debitGuest, value); }
        }

        private decimal creditGuest;

        public decimal CreditGuest
        {
            get { return creditGuest; }
            set { SetProperty(ref creditGuest, value); }
        }

        /// <summary>
        /// A plain decimal, with no rounding or sign rule applied here.
        /// </summary>
        private decimal balance;

        public decimal Balance
        {
            get { return balance; }
            set { SetProperty(ref balance, value); }
        }

        private string masterGroupName;

        public string MasterGroupName
        {
            get { return masterGroupName; }
            set { SetProperty(ref masterGroupName, value); }
        }
    }
}
