/*
 * One row of a receivables aging table with ten nullable decimal columns, Column0 to Column9. A
 * null column holds no value.
 */
using System;

namespace LorroTix.Models
{
    public class AccountReceivableAgingItem
    {
        public decimal? Column0 { get; set; }
        public decimal? Column1 { get; set; }
        public decimal? Column2 { get; set; }
        public decimal? Column3 { get; set; }
        public decimal? Column4 { get; set; }
        public decimal? Column5 { get; set; }
        public decimal? Column6 { get; set; }
        public decimal? Column7 { get; set; }
        public decimal? Column8 { get; set; }
        public decimal? Column9 { get; set; }
    }
}
