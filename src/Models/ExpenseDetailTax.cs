/*
 * Plain record of one tax on an expense line; TaxRate and TaxAmount are nullable, and neither is
 * computed from the other.
 */
using System;

namespace LorroTix.Models
{
    public class ExpenseDetailTax
    {
        public string AppliedOn { get; set; }

        public int Sort { get; set; }

        public Tax Tax { get; set; }

        public decimal? TaxAmount { get; set; }

        public int TaxId { get; set; }

        public decimal? TaxRate { get; set; }
    }
}
