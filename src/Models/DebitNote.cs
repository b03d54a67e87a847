/*
 * Plain debit note record of auto-properties with no validation; Status is stored as free text,
 * and Amount may be any decimal.
 */
using System;

namespace LorroTix.Models
{
    public class DebitNote
    {
        public decimal Amount { get; set; }

        public Contact Contact { get; set; }

        public Currency Currency { get; set; }

        public int Id { get; set; }
        public DateTime Date { get; set; }

        public string Number { get; set; }

        public string Status { get; set; }
    }
}
