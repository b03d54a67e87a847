using System;

namespace LorroTix.Models
{
    /// <summary>
    /// Holds one decimal value of a custom field's detail list.
    /// </summary>
    public class CustomFieldDetail
    {
        public decimal Value { get; set; }
    }
}
