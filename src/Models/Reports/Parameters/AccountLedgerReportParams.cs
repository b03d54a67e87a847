/*
 * Carries the user's filter for the account ledger report as a bindable model, with every setter
 * routed through SetProperty. Data-annotation attributes mark what a validator checks before the
 * filter is used. They require an account, and the end date is tied to the start date by a custom
 * attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorroTix.Validations;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the account ledger report.
    /// </summary>
    public class AccountLedgerReportParams : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        /// <summary>
        /// The array reference is stored as given. Changing its elements later does not pass
        /// through this setter, so only assigning a new array goes through SetProperty.
        /// </summary>
        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        private int accountId;

        /// <summary>
        /// The field defaults to 0, and Range(1, int.MaxValue) rejects 0 and any negative value, so
        /// an unset account fails with this message when data-annotation validation runs.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Account is required.")]
        public int AccountId
        {
            get { return accountId; }
            set { SetProperty(ref accountId, value); }
        }

        private int? contactId;

        public int? ContactId
        {
            get { return contactId; }
            set { SetProperty(ref contactId, value); }
        }

        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        private DateTime from;

        public DateTime From
        {
            get { return from; }
            set { SetProperty(ref from, value); }
        }

        private DateTime to;

        /// <summary>
        /// The attribute is given the literal From; renaming the From property does not update this
        /// string.
        /// </summary>
        [DateEqualGreaterThan("From")]
        public DateTime To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }

        private bool showVoid;

        public bool ShowVoid
        {
            get { return showVoid; }
            set { SetProperty(ref showVoid, value); }
        }
    }
}
