using System;

namespace LorroTix.Models
{
    public class Tax : LorroTix.SQLLIteDB.Entity.Tax
    {
        public Account AccountIn { get; set; }

        public Account AccountOut { get; set; }

        public new decimal? Rate { get; set; }
    }
}
