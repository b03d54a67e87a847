/*
 * Extends the SQLLIteDB Vendor entity with a category, country, currency details, custom field
 * values, series and two captions.
 */
using System;
using System.Collections.Generic;

namespace LorroTix.Models
{
    public class Vendor : LorroTix.SQLLIteDB.Entity.Vendor
    {
        public string CategoryName { get; set; }

        public Country Country { get; set; }

        /// <summary>
        /// Declared with new, so it hides any inherited Currency. A reference typed as the base
        /// entity reaches the base member instead.
        /// </summary>
        public new Currency Currency { get; set; }

        public string CurrencyCode { get; set; }

        public string CurrencySymbol { get; set; }

        public List<CustomFieldValue> CustomFieldValues { get; set; }

        public decimal ExchangeRate { get; set; }

        public string Series { get; set; }

        public string TextField1Caption { get; set; }

        public string TextField2Caption { get; set; }

        public ContactCategory VendorCategory { get; set; }

        public int? VendorCategoryId { get; set; }
    }
}
