using System;

namespace LorroTix.Models
{
    public class SerialNumberDetails
    {
        public string fontcolor { get; set; }

        public string IsAvailable { get; set; }

        public string SerialNumber { get; set; }
    }
}
