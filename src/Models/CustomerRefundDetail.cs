/*
 * One line of a customer refund in bindable form, where each property stores into a private
 * backing field by passing that field by ref to BaseModel's SetProperty. Navigation objects
 * (Account, DetailAGroup, DetailBGroup) sit beside their id fields, and nothing here keeps a pair
 * in step, so a caller that sets one must also set the other. AccountId is the only member with a
 * validation attribute.
 */
using System;
using LorroTix.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class CustomerRefundDetail : BaseModel
    {
        private Account account;

        public Account Account
        {
            get { return account; }
            set { SetProperty(ref account, value); }
        }

        private int accountId;

        /// <summary>
        /// An unset AccountId stays 0 and fails this range when checked by a DataAnnotations
        /// validator; any id from 1 up passes, for example 42.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Account is required.")]
        public int AccountId
        {
            get { return accountId; }
            set { SetProperty(ref accountId, value); }
        }

        /// <summary>
        /// Amount has no range check, so zero or negative values are accepted.
        /// </summary>
        private decimal amount;

        public decimal Amount
        {
            get { return amount; }
            set { SetProperty(ref amount, value); }
        }

        private string bankName;

        public string BankName
        {
            get { return bankName; }
            set { SetProperty(ref bankName, value); }
        }

        private string borderColor;

        public string BorderColor
        {
            get { return borderColor; }
            set { SetProperty(ref borderColor, value); }
        }

        /// <summary>
        /// Null until a caller assigns an identifier; nothing in this class generates one.
        /// </summary>
        private Guid? customerRefundDetialGuid;

        public Guid? CustomerRefundDetialGuid
        {
            get { return customerRefundDetialGuid; }
            set { SetProperty(ref customerRefundDetialGuid, value); }
        }

        private DetailAGroup detailAGroup;

        public DetailAGroup DetailAGroup
        {
            get { return detailAGroup; }
            set { SetProperty(ref detailAGroup, value); }
        }

        /// <summary>
        /// Nullable, so null means no group chosen, and no validation applies to it.
        /// </summary>
        private int? detailAGroupId;

        public int? DetailAGroupId
        {
            get { return detailAGroupId; }
            set { SetProperty(ref detailAGroupId, value); }
        }

        private DetailBGroup detailBGroup;

        public DetailBGroup DetailBGroup
        {
            get { return detailBGroup; }
            set { SetProperty(ref detailBGroup, value); }
        }

        private int? detailBGroupId;

        public int? DetailBGroupId
        {
            get { return detailBGroupId; }
            set { SetProperty(ref detailBGroupId, value); }
        }

        private bool displayError;

        public bool DisplayError
        {
            get { return displayError; }
            set { SetProperty(ref displayError, value); }
        }

        private string documentNumber;

        public string DocumentNumber
        {
            get { return documentNumber; }
            set { SetProperty(ref documentNumber, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        /// <summary>
        /// Holds the enumeration's zero value until a caller sets it.
        /// </summary>
        private PaymentModes paymentMode;

        public PaymentModes PaymentMode
        {
            get { return paymentMode; }
            set { SetProperty(ref paymentMode, value); }
        }
    }
}
