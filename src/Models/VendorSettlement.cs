/*
 * A plain settlement summary with auto-properties and no change notification; Status is free text,
 * and Currency and Vendor are object references.
 */
using System;

namespace LorroTix.Models
{
    public class VendorSettlement
    {
        public Currency Currency { get; set; }

        public DateTime Date { get; set; }

        public int Id { get; set; }

        public string Number { get; set; }

        public string Status { get; set; }

        public decimal TotalAmount { get; set; }

        public Vendor Vendor { get; set; }
    }
}
