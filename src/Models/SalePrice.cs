/*
 * Wraps a single nullable price, so a missing price reads as null.
 */
using System;

namespace LorroTix.Models
{
    public class SalePrice
    {
        public decimal? Price { get; set; }
    }
}
