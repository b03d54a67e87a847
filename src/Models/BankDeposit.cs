/*
 * A bank deposit row for lists: date, number, status text, total amount with its currency, and
 * bank information in one string.
 */
using System;

namespace LorroTix.Models
{
    public class BankDeposit
    {
        public Currency Currency { get; set; }

        public DateTime Date { get; set; }

        public string FullBankInfo { get; set; }

        public int Id { get; set; }

        public string Number { get; set; }

        public string Status { get; set; }

        public decimal TotalAmount { get; set; }
    }
}
