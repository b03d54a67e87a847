using System;

namespace LorroTix.Models
{
    public class VendorSettlement
    {
        public int Id { get; set; }
    }
}
