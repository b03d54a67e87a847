using System;

namespace LorroTix.Models
{
    /// <summary>
    /// A city with a name and a flag marking it as the default.
    /// </summary>
    public class City
    {
        public int Id { get; set; }

        public bool IsDefault { get; set; }

        public string Name { get; set; }
    }
}
