/*
 * Carries the filter for a ledger that combines one customer and one vendor, keeping each as both
 * an id and a Contact object. Validation attributes require both ids and tie To to From. Nothing
 * here links the ids to their Contact objects or requires them to name the same record.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorroTix.Validations;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the consolidated ledger of a contact that is both customer and vendor.
    /// </summary>
    public class ConsolidatedLedgerParams : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        private int customerId;

        /// <summary>
        /// Range(1, int.MaxValue) makes the default 0 fail with this message when validation runs.
        /// The matching Contact below is not checked.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Customer is required.")]
        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        /// <summary>
        /// Held separately from CustomerId; setting one leaves the other unchanged, so a caller
        /// changing the customer has to set both.
        /// </summary>
        private Contact customer;

        public Contact Customer
        {
            get { return customer; }
            set { SetProperty(ref customer, value); }
        }

        private int vendorId;

        /// <summary>
        /// Same rule as CustomerId: 0 or a negative id fails validation with the vendor message.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Vendor is required.")]
        public int VendorId
        {
            get { return vendorId; }
            set { SetProperty(ref vendorId, value); }
        }

        /// <summary>
        /// Like Customer, this is independent of VendorId, and no attribute requires it to be set.
        /// </summary>
        private Contact vendor;

        public Contact Vendor
        {
            get { return vendor; }
            set { SetProperty(ref vendor, value); }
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
        /// Receives the literal From, which has to stay in step with the From property's name.
        /// </summary>
        [DateEqualGreaterThan("From")]
        public DateTime To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }
    }
}
