/*
 * Carries a single decimal value in a plain auto-property that defaults to 0.
 */
using System;

namespace LorroTix.Models
{
    public class ReferralProgram
    {
        public decimal CurrencyValueInPkr { get; set; }
    }
}
