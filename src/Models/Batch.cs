using System;

namespace LorroTix.Models
{
    public class Batch
    {
        public DateTime ExpiryDate { get; set; }

        public int? Id { get; set; }

        public int ProductId { get; set; }
    }
}
