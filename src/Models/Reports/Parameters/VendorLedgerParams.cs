/*
 * Holds the vendor ledger filter. A vendor is required through the Range check on VendorId, To is
 * bound by attribute to From, and three bools set ShowZero, ShowVoid and ShowDetailedNarration.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorroTix.Validations;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the vendor ledger report.
    /// </summary>
    public class VendorLedgerParams : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        /// <summary>
        /// Null until assigned; element writes bypass the setter.
        /// </summary>
        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        private int vendorId;

        /// <summary>
        /// VendorId defaults to 0, which is below the minimum of 1, so a filter with no vendor id
        /// fails with "Vendor is required."
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Vendor is required.")]
        public int VendorId
        {
            get { return vendorId; }
            set { SetProperty(ref vendorId, value); }
        }

        /// <summary>
        /// Vendor is stored apart from VendorId. Assigning a Contact here leaves VendorId
        /// unchanged, so the Range check still fails unless VendorId is set too.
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
        /// The attribute receives From by name as a string, which a rename would not update.
        /// </summary>
        [DateEqualGreaterThan("From")]
        public DateTime To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }
    }
}
