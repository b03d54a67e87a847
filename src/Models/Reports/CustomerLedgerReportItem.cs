/*
 * Holds one line of a customer ledger report. The line has a date, a short and a detailed
 * narration, debit and credit amounts with their Guest counterparts, a branch, a source and its
 * id, a master group, a reference and a balance. Most values go through the inherited SetProperty,
 * while Source, SourceId, Reference and Balance are auto-properties. Date is normalized to UTC
 * when read.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorroTix.Extensions;

namespace LorroTix.Models.Reports
{
    public class CustomerLedgerReportItem : BaseModel
    {
        private DateTime date;

        [Display(Name = "Date")]
        [Required(ErrorMessage = "Date is required.")]
        public DateTime Date
        {
            // A non-UTC value, including the unset default, is converted with
            // ToUniversalTimeWithOffset and stored back directly, so the first read may change the
            // field without going through SetProperty.
            get 
            { 
                if (date.Kind != DateTimeKind.Utc)
                    date = date.ToUniversalTimeWithOffset();

                return date; 
            }
            set { SetProperty(ref date, value); }
        }

        private string narration;

        public string Narration
        {
            get { return narration; }
            set { SetProperty(ref narration, value); }
        }

        private string detailedNarration;

        public string DetailedNarration
        {
            get { return detailedNarration; }
            set { SetProperty(ref detailedNarration, value); }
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

        public string Source { get; set; }

        public int SourceId { get; set; }


        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        private string masterGroupName;

        public string MasterGroupName
        {
            get { return masterGroupName; }
            set { SetProperty(ref masterGroupName, value); }
        }

        /// <summary>
        /// DataAnnotations validation rejects references longer than 50 characters. Null and empty
        /// values pass, because StringLength does not require a value.
        /// </summary>
        [StringLength(50, ErrorMessage = "Maximum length is 50.")]
        public string Reference { get; set; }

        /// <summary>
        /// Balance is set by the caller. This class does not build it up from Debit minus Credit.
        /// </summary>
        public decimal Balance { get; set; }
    }
}
