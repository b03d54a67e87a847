/*
 * A plain display record for one serial entry; IsAvailable is a string, while IsEnabled is a bool.
 */
using System;

namespace LorroTix.Models
{
    public class SerialNumberDetails
    {
        public string BorderColor { get; set; }

        public string fontcolor { get; set; }

        public string IsAvailable { get; set; }

        public bool IsEnabled { get; set; }

        public string SerialNumber { get; set; }
    }
}
