using System;

namespace LorroTix.Models
{
    public class Account : LorroTix.SQLLIteDB.Entity.Account
    {
        private BankAccount bankAccount;

        public BankAccount BankAccount
        {
            get { return bankAccount; }
            set { SetProperty(ref bankAccount, value); }
        }

        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        private int parentAccountId;

        public int ParentAccountId
        {
            get { return parentAccountId; }
            set { SetProperty(ref parentAccountId, value); }
        }
    }
}
