using System;

namespace LorroTix.Models
{
    public class FundTransfer
    {
        public DateTime Date { get; set; }

        public int Id { get; set; }
    }
}
