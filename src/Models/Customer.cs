/*
 * Extends the stored Customer entity with display data: category name and object, currency code
 * and symbol, outstanding balance, series, sub-area, and captions for two text fields.
 */
using System;

namespace LorroTix.Models
{
    public class Customer : LorroTix.SQLLIteDB.Entity.Customer
    {
        public string CategoryName { get; set; }

        public string CurrencyCode { get; set; }

        public string CurrencySymbol { get; set; }

        public ContactCategory CustomerCategory { get; set; }

        public int? CustomerCategoryId { get; set; }

        public decimal OutstandingBalance { get; set; }

        public string Series { get; set; }

        public SubArea SubArea { get; set; }

        public int? SubAreaId { get; set; }

        public string TextField1Caption { get; set; }

        public string TextField2Caption { get; set; }
    }
}
