using System;

namespace LorroTix.Models
{
    public class Tax : LorroTix.SQLLIteDB.Entity.Tax
    {
        private Account accountIn;

        public Account AccountIn
        {
            get { return accountIn; }
            set { SetProperty(ref accountIn, value); }
        }

        private Account accountOut;

        public Account AccountOut
        {
            get { return accountOut; }
            set { SetProperty(ref accountOut, value); }
        }
    }
}
