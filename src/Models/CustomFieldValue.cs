using System;

namespace LorroTix.Models
{
    /// <summary>
    /// The value set for one custom field, with a flag for whether it belongs to a variant.
    /// </summary>
    public class CustomFieldValue
    {
        public int CustomFieldId { get; set; }

        public bool IsVariant { get; set; }

        public decimal Value { get; set; }
    }
}
