/*
 * Holds a KPI kind and amount with a last kind and amount, plus two image values. Only Arrowpic
 * and Icon go through SetProperty, and the four auto-properties store directly.
 */
using System;

namespace LorroTix.Models
{
    public class SaleInvoiceKpiItem : BaseModel
    {
        public string KpiType { get; set; }
        public decimal Amount { get; set; }
        public string LastKpiType { get; set; }
        public decimal LastAmount { get; set; }

        private string arrowpic;

        public string Arrowpic
        {
            get { return arrowpic; }
            set { SetProperty(ref arrowpic, value); }
        }

        private string icon;

        public string Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value); }
        }
    }
}
