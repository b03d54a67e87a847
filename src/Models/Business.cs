using System;

namespace LorroTix.Models
{
    /// <summary>
    /// Identifies a business by its integer Id alone.
    /// </summary>
    public class Business
    {
        public int Id { get; set; }
    }
}
