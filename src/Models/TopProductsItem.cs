/*
 * Pairs a name with a decimal amount for one top-products entry.
 */
using System;

namespace LorroTix.Models
{
    public class TopProductsItem
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }
    }
}
