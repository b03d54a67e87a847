/*
 * Carries the filter for the customer invoices report: an optional customer as both id and
 * Contact, an optional master group and status, and a date range. The only validation attribute
 * ties To to From. Every setter routes through SetProperty.
 */
using System;
using LorroTix.Enumerations;
using LorroTix.Validations;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the customer invoices report.
    /// </summary>
    public class CustomerInvoiceParams : BaseModel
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

        /// <summary>
        /// Optional customer; null here does not clear the Customer object below.
        /// </summary>
        private int? customerId;

        public int? CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        /// <summary>
        /// Independent of CustomerId; both must be updated together if they are meant to describe
        /// the same contact.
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

        private SaleInvoiceStatus? status;

        /// <summary>
        /// Nullable, so no status can be held apart from every SaleInvoiceStatus member.
        /// </summary>
        public SaleInvoiceStatus? Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        private DateTime from;

        public DateTime From
        {
            get { return from; }
            set { SetProperty(ref from, value); }
        }

        private DateTime to;

        /// <summary>
        /// The literal From must keep matching the From property's name for the attribute to refer
        /// to it.
        /// </summary>
        [DateEqualGreaterThan("From")]
        public DateTime To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }
    }
}
