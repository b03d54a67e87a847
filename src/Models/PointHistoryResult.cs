/*
 * Wraps an observable collection of point-history items that starts null until assigned.
 */
using System;
using System.Collections.ObjectModel;

namespace LorroTix.Models
{
    public class PointHistoryResult
    {
        public ObservableCollection<PointHistoryItem> PointHistoryItemResult { get; set; }
    }
}
