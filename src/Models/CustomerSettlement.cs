using System;

namespace LorroTix.Models
{
    public class CustomerSettlement
    {
        public DateTime Date { get; set; }

        public int Id { get; set; }
    }
}
