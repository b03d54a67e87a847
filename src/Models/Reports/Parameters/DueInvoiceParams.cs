/*
 * Carries the filter for the due invoices report: an as-of date, an optional customer as id and
 * Contact, and an optional master group. There are no validation attributes, and every setter
 * routes through SetProperty.
 */
using System;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the due invoices report.
    /// </summary>
    public class DueInvoiceParams : BaseModel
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
        /// Not nullable and unvalidated, so an unset filter holds DateTime.MinValue.
        /// </summary>
        private DateTime asOfDate;

        public DateTime AsOfDate
        {
            get { return asOfDate; }
            set { SetProperty(ref asOfDate, value); }
        }

        /// <summary>
        /// Optional; null does not clear Customer, and the class does not keep the two in step.
        /// </summary>
        private int? customerId;

        public int? CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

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
    }
}
