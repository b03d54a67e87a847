/*
 * Carries one decimal, the quantity in hand, which reads 0 until set.
 */
using System;

namespace LorroTix.Models
{
    public class ProductStock
    {
        public decimal QuantityInHand { get; set; }
    }
}
