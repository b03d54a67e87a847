/*
 * Plain transfer record naming a source and a destination Account. Nothing here stops From and To
 * from being the same account, and nothing checks Amount.
 */
using System;

namespace LorroTix.Models
{
    public class FundTransfer
    {
        public decimal Amount { get; set; }

        public Currency Currency { get; set; }

        public DateTime Date { get; set; }

        public Account From { get; set; }

        public int Id { get; set; }

        public string Number { get; set; }

        public string Status { get; set; }

        public Account To { get; set; }
    }
}
