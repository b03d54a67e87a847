/*
 * Holds one line of a ledger-style report. The line has a date, narration and reference, debit and
 * credit amounts in a plain form and a Guest form, the source name and id, a branch, a master
 * group and a Balance. Most properties store through the inherited SetProperty, but Reference and
 * Balance are plain auto-properties that bypass it. The Date getter normalizes a non-UTC value
 * when it is read and writes the result back to the field.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorroTix.Extensions;

namespace LorroTix.Models.Reports
{
    public class ConsolidatedLedgerReportItem : BaseModel
    {
        private DateTime date;

        [Display(Name = "Date")]
        [Required(ErrorMessage = "Date is required.")]
        public DateTime Date
        {
            // A value whose Kind is not Utc is passed to ToUniversalTimeWithOffset, and the result
            // is stored directly in the field rather than through SetProperty, so the first read
            // can change the stored value. Later reads skip the call as long as the stored result
            // has Kind Utc. An unset field holds DateTime.MinValue with Kind Unspecified, so a
            // fresh row also goes through the conversion on its first read.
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

        public string Reference { get; set; }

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

        private string source;

        public string Source
        {
            get { return source; }
            set { SetProperty(ref source, value); }
        }

        private int sourceId;

        public int SourceId
        {
            get { return sourceId; }
            set { SetProperty(ref sourceId, value); }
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
        /// Balance is a plain stored value. This class does not derive it from Debit and Credit, so
        /// whoever fills the row must set it.
        /// </summary>
        public decimal Balance { get; set; }
    }
}
