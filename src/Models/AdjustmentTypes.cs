/*
 * An adjustment type as a form edits it. Each property notifies through BaseModel's SetProperty,
 * and the DataAnnotations rules are checked by ValidateProperties.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class AdjustmentTypes : BaseModel
    {
        /// <summary>
        /// Account holds the chosen object and AccountId holds its key. Setting one does not update
        /// the other.
        /// </summary>
        private Account account;

        public Account Account
        {
            get { return account; }
            set { SetProperty(ref account, value); }
        }

        private int accountId;

        /// <summary>
        /// The range starts at 1, so the default 0, meaning no account chosen, fails with "Account
        /// is required."
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Account is required.")]
        public int AccountId
        {
            get { return accountId; }
            set { SetProperty(ref accountId, value); }
        }

        private string _accountName;

        public string accountName
        {
            get { return _accountName; }
            set { SetProperty(ref _accountName, value); }
        }

        private bool addToInventory;

        public bool AddToInventory
        {
            get { return addToInventory; }
            set { SetProperty(ref addToInventory, value); }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private string name;

        /// <summary>
        /// Required fails on null and, with the attribute's defaults, also on an empty or
        /// whitespace-only name.
        /// </summary>
        [Required(ErrorMessage = "Name is required.")]
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
    }
}
