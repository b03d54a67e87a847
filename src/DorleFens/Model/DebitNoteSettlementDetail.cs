using LorroTix.Models;
using System;

namespace DorleFens.Model
{
    public class DebitNoteSettlementDetail : BaseModel
    {
        public int DebitNoteId { get; set; }

        public DebitNote DebitNote { get; set; }

        /// <summary>
        /// Can be Bill / Expenses
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Id of the bill or expense named by Source; read together with it.
        /// </summary>
        public int SourceId { get; set; }

        public decimal AdjustedAmount { get; set; }

        // Information related to the source for display purpose

        public string Number { get; set; }

        public DateTime Date { get; set; }

        public DateTime? DueDate { get; set; }

        /// <summary>
        /// Total of the source document, for display; distinct from AdjustedAmount.
        /// </summary>
        public decimal TotalAmount { get; set; }

        public Guid CompanyId { get; set; }
    }
}
