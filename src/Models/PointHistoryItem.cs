using System;

namespace LorroTix.Models
{
    /// <summary>One line of the user's points history, as the history grid shows it.</summary>
    public class PointHistoryItem
    {
        public decimal UserPoints { get; set; }

        public string Description { get; set; }

        public string PointsLogType { get; set; }
    }
}
