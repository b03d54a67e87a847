/*
 * Describes one out-of-stock line with text for the product, warehouse, batch number, serial
 * number and a message.
 */
using System;

namespace LorroTix.Models
{
    public class OutOfStockItem
    {
        public string BatchNumber { get; set; }

        public string Message { get; set; }

        public string ProductName { get; set; }

        public string SerialNumber { get; set; }

        public string WarehouseName { get; set; }
    }
}
