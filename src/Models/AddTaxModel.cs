/*
 * Input for creating a tax: name, abbreviation and rate, plus In and Out flags with an optional
 * account for each.
 */
using System;

namespace LorroTix.Models
{
    public class AddTaxModel
    {
        public string Abbreviation { get; set; }

        public int? accountInId { get; set; }

        public int? accountOutId { get; set; }

        public bool In { get; set; }

        public string Name { get; set; }

        public bool Out { get; set; }

        public decimal rate { get; set; }
    }
}
