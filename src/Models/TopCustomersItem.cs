/*
 * Pairs a name with a decimal amount for one top-customers entry.
 */
using System;

namespace LorroTix.Models
{
    public class TopCustomersItem
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }
    }
}
