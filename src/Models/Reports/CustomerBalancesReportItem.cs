/*
 * Holds one row of a customer balances report: the customer, a Balance and a BalanceGuest amount,
 * the branch, the currency and the master group. Values are stored through the inherited
 * SetProperty, except CurrencyId and CurrencySymbol, which are auto-properties.
 * BalanceGuestAndCurrencyCode builds its display text from the currency code and BalanceGuest, so
 * both should be set before it is read.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Validations;

namespace LorroTix.Models.Reports
{
    public class CustomerBalancesReportItem : BaseModel
    {
        private int customerId;
        /// <summary>
        /// DataAnnotations validation rejects the default value 0 with the message shown, so a row
        /// built without a customer id fails validation.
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

        private decimal balance;

        public decimal Balance
        {
            get { return balance; }
            set { SetProperty(ref balance, value); }
        }

        private decimal balanceGuest;

        public decimal BalanceGuest
        {
            get { return balanceGuest; }
            set { SetProperty(ref balanceGuest, value); }
        }


        /// <summary>
        /// Joins the currency code, a space, and BalanceGuest formatted with group separators and
        /// exactly two decimals under the current culture. For example, code USD and 1234.5 give
        /// "USD 1,234.50" under an English culture. A null code leaves only a leading space,
        /// because string concatenation treats null as empty. The plain Balance and CurrencySymbol
        /// are not used here.
        /// </summary>
        public string BalanceGuestAndCurrencyCode
        {
            get
            {
                return currencyCode + " " + balanceGuest.ToString("#,0.00");
            }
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
