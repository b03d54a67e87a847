using System;

namespace LorroTix.Models
{
    public class FundTransfer
    {
        public int Id { get; set; }
    }
}
