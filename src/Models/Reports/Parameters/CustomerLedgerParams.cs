/*
 * Carries the filter for the customer ledger report. The customer is required through a Range
 * attribute, and three boolean switches control what the ledger shows. Every setter routes through
 * SetProperty. To is tied to From by a custom attribute, and the Contact object is held apart from
 * the id with nothing syncing them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorroTix.Validations;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the customer ledger report.
    /// </summary>
    public class CustomerLedgerParams : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        /// <summary>
        /// Only assigning a new array goes through the setter; editing the elements of the held
        /// array does not.
        /// </summary>
        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        private int customerId;

        /// <summary>
        /// Range(1, int.MaxValue) rejects the default 0 and negatives with this message, but only
        /// when data-annotation validation is run on the object.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Customer is required.")]
        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        /// <summary>
        /// Not validated and not derived from CustomerId; it can be null while CustomerId is set.
        /// </summary>
        private Contact customer;

        public Contact Customer
        {
            get { return customer; }
            set { SetProperty(ref customer, value); }
        }

        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        /// <summary>
        /// ShowZero, ShowVoid and ShowDetailedNarration default to false. They are stored only, and
        /// the ledger code decides what each switch changes.
        /// </summary>
        private bool showZero;

        public bool ShowZero
        {
            get { return showZero; }
            set { SetProperty(ref showZero, value); }
        }

        private bool showVoid;

        public bool ShowVoid
        {
            get { return showVoid; }
            set { SetProperty(ref showVoid, value); }
        }

        private bool showDetailedNarration;

        public bool ShowDetailedNarration
        {
            get { return showDetailedNarration; }
            set { SetProperty(ref showDetailedNarration, value); }
        }

        private DateTime from;

        public DateTime From
        {
            get { return from; }
            set { SetProperty(ref from, value); }
        }

        private DateTime to;

        /// <summary>
        /// Given the literal From; a rename of the From property leaves this string pointing at the
        /// old name.
        /// </summary>
        [DateEqualGreaterThan("From")]
        public DateTime To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }
    }
}
