/*
 * Holds the profit or loss filter: an optional master group, the ShowZero flag, and a date range
 * whose To carries the DateEqualGreaterThan attribute keyed to From.
 */
using System;
using LorroTix.Validations;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the profit or loss report.
    /// </summary>
    public class ProfitOrLossReportParams : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        /// <summary>
        /// Nullable, so no master group chosen reads as null.
        /// </summary>
        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        private bool showZero;

        public bool ShowZero
        {
            get { return showZero; }
            set { SetProperty(ref showZero, value); }
        }

        private DateTime from;

        public DateTime From
        {
            get { return from; }
            set { SetProperty(ref from, value); }
        }

        private DateTime to;

        /// <summary>
        /// The attribute names From only as a string, so a rename of From must be matched here by
        /// hand.
        /// </summary>
        [DateEqualGreaterThan("From")]
        public DateTime To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }
    }
}
