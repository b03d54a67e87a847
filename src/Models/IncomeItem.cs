/*
 * Three separate decimal totals, with no rule linking one to another.
 */
using System;

namespace LorroTix.Models
{
    public class IncomeItem
    {
        public decimal InvoicedAmount { get; set; }
        public decimal OverDueAmount { get; set; }
        public decimal PaymentAmount { get; set; }
    }
}
