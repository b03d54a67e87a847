/*
 * A product batch with a number, a display name and an expiry date. Id is nullable, so a batch can
 * exist without one.
 */
using System;

namespace LorroTix.Models
{
    public class Batch
    {
        public string BatchDisplayName { get; set; }

        public string BatchNumber { get; set; }

        public DateTime ExpiryDate { get; set; }

        public int? Id { get; set; }

        public int ProductId { get; set; }
    }
}
