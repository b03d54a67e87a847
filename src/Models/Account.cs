/*
 * Extends the stored Account entity with a typed AccountClass that hides the base member, plus
 * linked bank details, branch ids and a parent id.
 */
using System;
using LorroTix.Enumerations;

namespace LorroTix.Models
{
    public class Account : LorroTix.SQLLIteDB.Entity.Account
    {
        public new AccountClasses AccountClass { get; set; }

        public BankAccount BankAccount { get; set; }

        public int[] BranchIds { get; set; }

        public string CurrencyCode { get; set; }

        public int ParentAccountId { get; set; }
    }
}
