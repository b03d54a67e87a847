using System;

namespace LorroTix.Models
{
    public class Discount
    {
        public int Id { get; set; }

        public bool IsDefault { get; set; }

        public string Name { get; set; }

        // The discount picker matches the picked item by its text.
        public override string ToString() => Name;
    }
}
