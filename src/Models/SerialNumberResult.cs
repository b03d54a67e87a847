/*
 * Carries a single quantity-in-hand figure as a plain decimal.
 */
using System;

namespace LorroTix.Models
{
    public class SerialNumberResult
    {
        public decimal QuantityInHand { get; set; }
    }
}
