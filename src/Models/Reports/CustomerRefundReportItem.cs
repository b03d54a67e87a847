/*
 * Holds one row of the customer refund report as a bindable model, with every setter routed
 * through the inherited SetProperty. Three read-only strings join the inherited CurrencyCode to
 * one of the stored amounts for display. Those strings are rebuilt from the backing fields on each
 * read, so they hold no value of their own.
 */
using System;
using LorroTix.Enumerations;

namespace LorroTix.Models.Reports
{
    /// <summary>
    /// One customer refund row with its allocation to a source document.
    /// </summary>
    public class CustomerRefundReportItem : BaseModel
    {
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

        private string customerName;

        public string CustomerName
        {
            get { return customerName; }
            set { SetProperty(ref customerName, value); }
        }

        /// <summary>
        /// Nullable, so a row can have no refund date at all; code that reads it has to handle null
        /// rather than expect DateTime.MinValue.
        /// </summary>
        private DateTime? refundDate;

        public DateTime? RefundDate
        {
            get { return refundDate; }
            set { SetProperty(ref refundDate, value); }
        }

        private string reference;

        public string Reference
        {
            get { return reference; }
            set { SetProperty(ref reference, value); }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        private string paymentMethod;

        public string PaymentMethod
        {
            get { return paymentMethod; }
            set { SetProperty(ref paymentMethod, value); }
        }

        private string sourceNumber;

        public string SourceNumber
        {
            get { return sourceNumber; }
            set { SetProperty(ref sourceNumber, value); }
        }

        private string invoiceNumber;

        public string InvoiceNumber
        {
            get { return invoiceNumber; }
            set { SetProperty(ref invoiceNumber, value); }
        }

        /// <summary>
        /// Null is a separate state from every CustomerRefundStatus member, so a row can carry no
        /// status.
        /// </summary>
        private CustomerRefundStatus? status;

        public CustomerRefundStatus? Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        private string masterGroupName;

        public string MasterGroupName
        {
            get { return masterGroupName; }
            set { SetProperty(ref masterGroupName, value); }
        }

        private decimal totalAmount;

        public decimal TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref totalAmount, value); }
        }

        private decimal allocatedAmount;

        public decimal AllocatedAmount
        {
            get { return allocatedAmount; }
            set { SetProperty(ref allocatedAmount, value); }
        }

        /// <summary>
        /// Stored apart from AllocatedAmount and TotalAmount; nothing in this class derives one
        /// from another or checks that they agree.
        /// </summary>
        private decimal refundAllocatedAmount;

        public decimal RefundAllocatedAmount
        {
            get { return refundAllocatedAmount; }
            set { SetProperty(ref refundAllocatedAmount, value); }
        }

        /// <summary>
        /// Joins CurrencyCode, a space and the amount in the #,0.00 format, which groups thousands
        /// and keeps exactly two decimals. For example, CurrencyCode EUR and 1234.5 give EUR
        /// 1,234.50 under a culture with comma grouping and a point for decimals. The separators
        /// follow the current culture, and a null CurrencyCode leaves a leading space.
        /// </summary>
        public string TotalAmountAndCurrencyCode
        {
            get { return CurrencyCode + " " + totalAmount.ToString("#,0.00"); }
        }

        /// <summary>
        /// Same layout over the allocated amount; a negative value such as -50 puts the sign after
        /// the code, as EUR -50.00.
        /// </summary>
        public string AllocatedAmountAndCurrencyCode
        {
            get { return CurrencyCode + " " + allocatedAmount.ToString("#,0.00"); }
        }

        /// <summary>
        /// Same layout again, reading refundAllocatedAmount.
        /// </summary>
        public string RefundAllocatedAmountAndCurrencyCode
        {
            get { return CurrencyCode + " " + refundAllocatedAmount.ToString("#,0.00"); }
        }
    }
}
