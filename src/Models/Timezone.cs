/*
 * Plain data for a time zone: its country id, NameOffset text and offsetInMinutes.
 */
using System;

namespace LorroTix.Models
{
    public class Timezone
    {
        public int CountryId { get; set; }

        public int Id { get; set; }

        public string NameOffset { get; set; }

        public int offsetInMinutes { get; set; }
    }
}
