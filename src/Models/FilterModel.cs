/*
 * Plain filter settings in which SyncDate is nullable and UpdatedOn carries only a lower bound
 * through FilterRange.
 */
using System;

namespace LorroTix.Models
{
    public class FilterModel
    {
        public Guid CompanyId { get; set; }

        public bool HasLastModifiedDate { get; set; }

        public DateTime Start { get; set; }

        public DateTime? SyncDate { get; set; }

        public FilterRange<DateTime> UpdatedOn { get; set; }
    }
}
