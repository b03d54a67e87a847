using System;

namespace LorroTix.Models
{
    public class MoneyInHandItem
    {
        public string Name { get; set; }
        public decimal Balance { get; set; }
        public string CurrencySymbol { get; set; }
        public string MyQuantity { get; set; }
    }
}
