using System;

namespace LorroTix.Models
{
    public class OutOfStockItem
    {
        public string Message { get; set; }

        public string ProductName { get; set; }
    }
}
