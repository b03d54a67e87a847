/*
 * Holds one row of a customer invoice report. The row has the invoice id, number and reference,
 * the customer, the invoice and due dates, and net and paid amounts in the invoice currency and in
 * home currency. It also holds the balance, status, currency, branch and master group. Both dates
 * are nullable and are normalized to UTC when read. Three read-only properties build display text
 * by putting the currency code before an amount.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Validations;

namespace LorroTix.Models.Reports
{
    public class CustomerInvoiceReportItem : BaseModel
    {
        public int Id { get; set; }

        private string number;

        public string Number
        {
            get { return number; }
            set { SetProperty(ref number, value); }
        }

        private string reference;

        public string Reference
        {
            get { return reference; }
            set { SetProperty(ref reference, value); }
        }

        private int customerId;

        /// <summary>
        /// DataAnnotations validation rejects the default value 0 with the message "Customer is
        /// required."
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Customer is required.")]
        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        private string customerName;

        public string CustomerName
        {
            get { return customerName; }
            set { SetProperty(ref customerName, value); }
        }

        private DateTime? date;

        /// <summary>
        /// Required fails validation when Date is null. The getter leaves null untouched and
        /// converts only a value whose Kind is not Utc, writing the converted value back into the
        /// field rather than through SetProperty.
        /// </summary>
        [Display(Name = "Date")]
        [Required(ErrorMessage = "Date is required.")]
        public DateTime? Date
        {
            get 
            { 
                if (date.HasValue)
                {
                    if (date.Value.Kind != DateTimeKind.Utc)
                        date = date.Value.ToUniversalTimeWithOffset();
                }

                return date; 
            }
            set { SetProperty(ref date, value); }
        }
        
        private DateTime? dueDate;

        [Display(Name = "Due Date")]
        [Required(ErrorMessage = "Due Date is required.")]
        [DateEqualGreaterThan("Date")]
        public DateTime? DueDate
        {
            // Follows the same rule as Date: null passes through, and a non-UTC value is converted
            // once and stored back directly.
            get 
            {
                if (dueDate.HasValue)
                {
                    if (dueDate.Value.Kind != DateTimeKind.Utc)
                        dueDate = dueDate.Value.ToUniversalTimeWithOffset();
                }

                return dueDate; 
            }
            set { SetProperty(ref dueDate, value); }
        }

        private decimal netAmount;

        public decimal NetAmount
        {
            get { return netAmount; }
            set { SetProperty(ref netAmount, value); }
        }

        private decimal paidAmount;

        public decimal PaidAmount
        {
            get { return paidAmount; }
            set { SetProperty(ref paidAmount, value); }
        }

        /// <summary>
        /// LastPaidDate and Status are nullable auto-properties. LastPaidDate gets no UTC
        /// conversion, unlike Date and DueDate.
        /// </summary>
        public DateTime? LastPaidDate { get; set; }

        public SaleInvoiceStatus? Status { get; set; }


        public int CurrencyId { get; set; }
        public string CurrencySymbol { get; set; }
        private string currencyCode;

        public string CurrencyCode
        {
            get { return currencyCode; }
            set { SetProperty(ref currencyCode, value); }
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

        /// <summary>
        /// With code EUR and NetAmount 2500, this returns "EUR 2,500.00" under an English culture.
        /// The format always shows two decimals, and a null code leaves a leading space. It reads
        /// the backing fields directly.
        /// </summary>
        public string NetAmountAndCurrencyCode
        {
            get
            {
                return currencyCode + " " + netAmount.ToString("#,0.00");
            }
        }

        public string PaidAmountAndCurrencyCode
        {
            get
            {
                return currencyCode + " " + paidAmount.ToString("#,0.00");
            }
        }

        private decimal netAmountHome;

        /// <summary>
        /// Net Amount in Home Currency
        /// </summary>
        public decimal NetAmountHome
        {
            get { return netAmountHome; }
            set { SetProperty(ref netAmountHome, value); }
        }

        private decimal paidAmountHome;

        public decimal PaidAmountHome
        {
            get { return paidAmountHome; }
            set { SetProperty(ref paidAmountHome, value); }
        }

        /// <summary>
        /// BalanceAmountHome is stored independently. Nothing here computes it from NetAmountHome
        /// and PaidAmountHome, or computes Balance from NetAmount and PaidAmount.
        /// </summary>
        private decimal balanceAmountHome;

        public decimal BalanceAmountHome
        {
            get { return balanceAmountHome; }
            set { SetProperty(ref balanceAmountHome, value); }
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

        private decimal balance;

        public decimal Balance
        {
            get { return balance; }
            set { SetProperty(ref balance, value); }
        }

        /// <summary>
        /// Reads Balance through its property rather than its field. This gives the same value,
        /// because the getter has no logic.
        /// </summary>
        public string BalanceAndCurrencyCode
        {
            get
            {
                return currencyCode + " " + Balance.ToString("#,0.00");
            }
        }

    }

}
