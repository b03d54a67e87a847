using System;

namespace LorroTix.Models
{
    public class BankAccount : BaseModel
    {
        private int accountId;

        public int AccountId
        {
            get { return accountId; }
            set { SetProperty(ref accountId, value); }
        }

        private int currencyId;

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
