/*
 * Holds a single string of column names for an aged receivables layout.
 */
using System;

namespace LorroTix.Models
{
    public class AgedARColumnConfigItem
    {
        public string ColumnNames { get; set; }
    }
}
