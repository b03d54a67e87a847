/*
 * Wraps a single decimal Price in a type with no other members.
 */
using System;

namespace LorroTix.Models
{
    public class LastSellingPriceTuple
    {
        public decimal Price { get; set; }
    }
}
