/*
 * Bank details of an account, edited in a form. Each property notifies through BaseModel's
 * SetProperty, and the four text fields carry Required rules that ValidateProperties checks.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class BankAccount : BaseModel
    {
        private int accountId;

        /// <summary>
        /// AccountId has no Range rule, so 0 passes validation here, unlike
        /// AdjustmentTypes.AccountId.
        /// </summary>
        public int AccountId
        {
            get { return accountId; }
            set { SetProperty(ref accountId, value); }
        }

        private string accountNumber;

        /// <summary>
        /// Required rejects null, empty and whitespace-only strings, so a blank account number
        /// fails with this message. The title, bank name and branch name work the same way.
        /// </summary>
        [Required(ErrorMessage = "Account number is required.")]
        public string AccountNumber
        {
            get { return accountNumber; }
            set { SetProperty(ref accountNumber, value); }
        }

        private string accountTitle;

        [Required(ErrorMessage = "Account title is required.")]
        public string AccountTitle
        {
            get { return accountTitle; }
            set { SetProperty(ref accountTitle, value); }
        }

        private string bankName;

        [Required(ErrorMessage = "Bank name is required.")]
        public string BankName
        {
            get { return bankName; }
            set { SetProperty(ref bankName, value); }
        }

        private string branchName;

        [Required(ErrorMessage = "Branch name is required.")]
        public string BranchName
        {
            get { return branchName; }
            set { SetProperty(ref branchName, value); }
        }

        private int currencyId;

        /// <summary>
        /// CurrencyId has no rule either and stays valid at 0.
        /// </summary>
        public int CurrencyId
        {
            get { return currencyId; }
            set { SetProperty(ref currencyId, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }
    }
}
