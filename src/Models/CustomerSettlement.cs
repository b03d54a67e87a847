/*
 * Plain settlement record of auto-properties, with no change notification or validation; Status is
 * free text rather than an enumeration.
 */
using System;

namespace LorroTix.Models
{
    public class CustomerSettlement
    {
        public Currency Currency { get; set; }

        public Customer Customer { get; set; }

        public DateTime Date { get; set; }

        public int Id { get; set; }

        public string Number { get; set; }

        public string Status { get; set; }

        public decimal TotalAmount { get; set; }
    }
}
