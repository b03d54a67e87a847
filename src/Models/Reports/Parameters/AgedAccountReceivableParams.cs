/*
 * Carries the filter for the aged receivables report, with each setter routed through SetProperty.
 * No validation attributes are applied, so nothing here requires a date, a branch list or a
 * category.
 */
using System;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the aged receivables report.
    /// </summary>
    public class AgedAccountReceivableParams : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        /// <summary>
        /// Not nullable, so an unset filter holds DateTime.MinValue rather than null.
        /// </summary>
        private DateTime asOfDate;

        public DateTime AsOfDate
        {
            get { return asOfDate; }
            set { SetProperty(ref asOfDate, value); }
        }

        /// <summary>
        /// Nullable ids let the filter hold no category and no master group; what null means to the
        /// query is decided by whoever reads the filter.
        /// </summary>
        private int? customerCategoryId;

        public int? CustomerCategoryId
        {
            get { return customerCategoryId; }
            set { SetProperty(ref customerCategoryId, value); }
        }

        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }
    }
}
