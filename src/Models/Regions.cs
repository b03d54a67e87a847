/*
 * Pairs a region id with its name in two plain auto-properties.
 */
using System;

namespace LorroTix.Models
{
    public class Regions
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
