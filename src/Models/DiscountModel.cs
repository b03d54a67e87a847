/*
 * Plain record of one applied discount. DiscountInAmount and DiscountInPercent are nullable and
 * sit beside DiscountAmount and DiscountInPrice, and nothing here computes one value from another
 * or keeps them consistent.
 */
using System;
using LorroTix.Enumerations;

namespace LorroTix.Models
{
    public class DiscountModel
    {
        public DiscountAppliedOn AppliedOn { get; set; }

        public Discount Discount { get; set; }

        public decimal DiscountAmount { get; set; }

        public decimal? DiscountInAmount { get; set; }

        public decimal? DiscountInPercent { get; set; }

        public decimal DiscountInPrice { get; set; }

        public DiscountType discountType { get; set; }

        public int Id { get; set; }

        public int Sort { get; set; }
    }
}
