using System;

namespace LorroTix.Models
{
    public class BankDeposit
    {
        public int Id { get; set; }
    }
}
