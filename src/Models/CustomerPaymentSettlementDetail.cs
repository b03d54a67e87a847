using System;

namespace LorroTix.Models
{
    /// <summary>
    /// How much of one source entry, named by Source and SourceId, a payment adjusts. A null
    /// AdjustedAmount holds no amount.
    /// </summary>
    public class CustomerPaymentSettlementDetail
    {
        public decimal? AdjustedAmount { get; set; }

        public string Source { get; set; }

        public int SourceId { get; set; }
    }
}
