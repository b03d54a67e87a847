/*
 * Holds one row of a customer payment report. It pairs payment data (id, date, reference, totals
 * and allocated totals in two currencies, and status) with source fields (name, nullable id,
 * number and date) and a nullable allocated amount. Customer, branch, currency and master group
 * identify and group the row. The payment date is normalized to UTC when read. Two read-only
 * properties format amounts with the currency code.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Validations;

namespace LorroTix.Models.Reports
{
    public class CustomerPaymentReportItem : BaseModel
    {
        private int customerId;
        /// <summary>
        /// A CustomerId of 0, the default, fails DataAnnotations validation with the message shown.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Customer is required.")]
        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        private string customerCode;

        public string CustomerCode
        {
            get { return customerCode; }
            set { SetProperty(ref customerCode, value); }
        }


        private string customerName;

        public string CustomerName
        {
            get { return customerName; }
            set { SetProperty(ref customerName, value); }
        }

        private int paymentId;

        public int PaymentId
        {
            get { return paymentId; }
            set { SetProperty(ref paymentId, value); }
        }

        private DateTime? paymentDate;

        [Display(Name = "Date")]
        [Required(ErrorMessage = "Date is required.")]
        public DateTime? PaymentDate
        {
            // A null date is returned as is, and Required flags it during validation. A non-UTC
            // value is converted with ToUniversalTimeWithOffset and written straight back to the
            // field, bypassing SetProperty, so later reads skip the conversion once the stored
            // Kind is Utc.
            get 
            { 
                if (paymentDate.HasValue)
                {
                    if (paymentDate.Value.Kind != DateTimeKind.Utc)
                        paymentDate = paymentDate.Value.ToUniversalTimeWithOffset();
                }

                return paymentDate; 
            }
            set { SetProperty(ref paymentDate, value); }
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


        private decimal totalAmount;

        public decimal TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref totalAmount, value); }
        }

        /// <summary>
        /// For code GBP and a total of 1234.5, this gives "GBP 1,234.50" under an English culture.
        /// A null code leaves only a leading space.
        /// </summary>
        public string TotalAmountAndCurrencyCode
        {
            get
            {
                return currencyCode + " " + totalAmount.ToString("#,0.00");
            }
        }

        private decimal totalAmountHome;

        public decimal TotalAmountHome
        {
            get { return totalAmountHome; }
            set { SetProperty(ref totalAmountHome, value); }
        }

        private decimal paymentAllocatedAmount;

        public decimal PaymentAllocatedAmount
        {
            get { return paymentAllocatedAmount; }
            set { SetProperty(ref paymentAllocatedAmount, value); }
        }

        /// <summary>
        /// Formats PaymentAllocatedAmount, not AllocatedAmount. The nullable AllocatedAmount and
        /// AllocatedAmountHome have no formatted counterpart here.
        /// </summary>
        public string PaymentAllocatedAmounAndCurrencyCode
        {
            get
            {
                return currencyCode + " " + paymentAllocatedAmount.ToString("#,0.00");
            }
        }

        private decimal paymentAllocatedAmountHome;

        public decimal PaymentAllocatedAmountHome
        {
            get { return paymentAllocatedAmountHome; }
            set { SetProperty(ref paymentAllocatedAmountHome, value); }
        }

        /// <summary>
        /// Unlike the payment-level totals, this amount and its home counterpart are nullable, so a
        /// row can carry no value here. Nothing in the class fills them from
        /// PaymentAllocatedAmount.
        /// </summary>
        private decimal? allocatedAmount;

        public decimal? AllocatedAmount
        {
            get { return allocatedAmount; }
            set { SetProperty(ref allocatedAmount, value); }
        }

        private decimal? allocatedAmountHome;

        public decimal? AllocatedAmountHome
        {
            get { return allocatedAmountHome; }
            set { SetProperty(ref allocatedAmountHome, value); }
        }

        public CustomerPaymentStatus? Status { get; set; }
        /// <summary>
        /// SourceId is nullable while SourceNumber is a plain string. SourceDate, like SourceId, is
        /// an auto-property with no UTC conversion.
        /// </summary>
        public int? SourceId { get; set; }

        private string source;

        public string Source
        {
            get { return source; }
            set { SetProperty(ref source, value); }
        }


        private string sourceNumber;

        public string SourceNumber
        {
            get { return sourceNumber; }
            set { SetProperty(ref sourceNumber, value); }
        }

        public DateTime? SourceDate { get; set; }

        public int CurrencyId { get; set; }
        public string CurrencySymbol { get; set; }

        private string currencyCode;

        public string CurrencyCode
        {
            get { return currencyCode; }
            set { SetProperty(ref currencyCode, value); }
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
    }

}
