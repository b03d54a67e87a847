using System;

namespace LorroTix.Models
{
    public class DebitNote
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
    }
}
