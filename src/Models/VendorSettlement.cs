using System;

namespace LorroTix.Models
{
    public class VendorSettlement
    {
        public DateTime Date { get; set; }

        public int Id { get; set; }
    }
}
