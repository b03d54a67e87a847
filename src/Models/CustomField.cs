using System;
using System.Collections.Generic;

namespace LorroTix.Models
{
    /// <summary>
    /// A user-defined field with a type string, a description and its list of detail values.
    /// </summary>
    public class CustomField
    {
        public List<CustomFieldDetail> CustomFieldDetails { get; set; }

        public string CustomFieldType { get; set; }

        public string Description { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }
    }
}
