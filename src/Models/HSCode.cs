/*
 * Pairs a code string with its description text.
 */
using System;

namespace LorroTix.Models
{
    public class HSCode
    {
        public string Code { get; set; }

        public string Description { get; set; }
    }
}
