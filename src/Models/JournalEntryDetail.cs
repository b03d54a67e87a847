/*
 * Holds one line of a journal entry: an account, an optional contact, separate debit and credit
 * amounts, a description and two optional detail groups. As in the parent entry, each linked
 * object is paired with its id and the two are set independently, and every setter goes through
 * SetProperty. AccountId is the only member with a validation rule.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class JournalEntryDetail : BaseModel
    {
        private Account account;

        public Account Account
        {
            get { return account; }
            set { SetProperty(ref account, value); }
        }

        private int accountId;

        /// <summary>
        /// When the object is checked with DataAnnotations validation, the default AccountId of 0
        /// falls outside 1..int.MaxValue and reports "Account is required."; an id of 7 passes. The
        /// rule looks only at the key, not at the Account object.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Account is required.")]
        public int AccountId
        {
            get { return accountId; }
            set { SetProperty(ref accountId, value); }
        }

        private Contact contact;

        public Contact Contact
        {
            get { return contact; }
            set { SetProperty(ref contact, value); }
        }

        private int? contactId;

        public int? ContactId
        {
            get { return contactId; }
            set { SetProperty(ref contactId, value); }
        }

        /// <summary>
        /// Credit and Debit are independent decimals that each read 0 by default. This class sets
        /// no rule tying one to the other.
        /// </summary>
        private decimal credit;

        public decimal Credit
        {
            get { return credit; }
            set { SetProperty(ref credit, value); }
        }

        private decimal debit;

        public decimal Debit
        {
            get { return debit; }
            set { SetProperty(ref debit, value); }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        private DetailAGroup detailAGroup;

        public DetailAGroup DetailAGroup
        {
            get { return detailAGroup; }
            set { SetProperty(ref detailAGroup, value); }
        }

        /// <summary>
        /// Both detail-group ids are nullable, so a line can carry neither, either or both groups.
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
    }
}
