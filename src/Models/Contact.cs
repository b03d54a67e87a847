/*
 * A contact of the kind given by ContactType. It holds a credit limit, optional credit days and a
 * default discount percent. Its currency is given both as an object and as an id, a code and a
 * symbol.
 */
using System;
using LorroTix.Enumerations;

namespace LorroTix.Models
{
    public class Contact
    {
        public string Code { get; set; }

        public ContactType ContactType { get; set; }

        public decimal CreditLimit { get; set; }

        public int? CreditLimitDays { get; set; }

        public Currency Currency { get; set; }

        public string CurrencyCode { get; set; }

        public int? CurrencyId { get; set; }

        public string CurrencySymbol { get; set; }

        public decimal? DiscountInPercent { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }
    }
}
