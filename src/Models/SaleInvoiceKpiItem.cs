using System;

namespace LorroTix.Models
{
    public class SaleInvoiceKpiItem
    {
        public string KpiType { get; set; }
        public decimal Amount { get; set; }
        public string LastKpiType { get; set; }
        public decimal LastAmount { get; set; }
        public string Arrowpic { get; set; }
        public string Icon { get; set; }
        public string CurrencySymbol { get; set; }
    }
}
