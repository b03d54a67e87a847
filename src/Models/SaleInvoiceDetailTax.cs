/*
 * Plain record for one tax on an invoice line, with auto-properties and no base class. TaxRate and
 * TaxAmount are nullable and independent.
 */
using System;
using LorroTix.Enumerations;

namespace LorroTix.Models
{
    public class SaleInvoiceDetailTax
    {
        public SaleTaxAppliedOn AppliedOn { get; set; }

        public int Sort { get; set; }

        public string SortIcon { get; set; }

        public Tax Tax { get; set; }

        public decimal? TaxAmount { get; set; }

        public int TaxId { get; set; }

        public decimal? TaxRate { get; set; }
    }
}
