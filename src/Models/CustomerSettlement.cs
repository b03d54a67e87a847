using System;

namespace LorroTix.Models
{
    public class CustomerSettlement
    {
        public int Id { get; set; }
    }
}
