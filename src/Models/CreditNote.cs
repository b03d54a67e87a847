using System;

namespace LorroTix.Models
{
    public class CreditNote
    {
        public DateTime Date { get; set; }

        public int Id { get; set; }
    }
}
