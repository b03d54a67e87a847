using System;

namespace LorroTix.Models
{
    /// <summary>
    /// A product brand. Its Id is nullable, so a brand can exist without one.
    /// </summary>
    public class Brand
    {
        public int? Id { get; set; }

        public string Name { get; set; }
    }
}
