using System;

namespace LorroTix.Models
{
    /// <summary>
    /// One member of an enumeration for a picker: Name is the member's name, Description its
    /// [Description] text (the name when it has none) and Value the boxed member itself.
    /// </summary>
    public class EnumItem
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public object Value { get; set; }
    }
}
