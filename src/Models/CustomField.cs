using System;
using System.Collections.Generic;

namespace LorroTix.Models
{
    public class CustomField
    {
        public List<CustomFieldDetail> CustomFieldDetails { get; set; }

        public int Id { get; set; }
    }
}
