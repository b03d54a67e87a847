/*
 * Pairs a name with a decimal amount and applies no validation.
 */
using System;

namespace LorroTix.Models
{
    public class ExpensesItem
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }
    }
}
