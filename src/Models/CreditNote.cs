using System;

namespace LorroTix.Models
{
    public class CreditNote
    {
        public int Id { get; set; }
    }
}
