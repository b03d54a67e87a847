using System;

namespace LorroTix.Models
{
    public class BankDeposit
    {
        public DateTime Date { get; set; }

        public int Id { get; set; }
    }
}
