/*
 * Extends the SQLLIteDB Tax entity with in and out accounts and a nullable Rate that validation
 * rejects only when it is null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class Tax : LorroTix.SQLLIteDB.Entity.Tax
    {
        public Account AccountIn { get; set; }

        public Account AccountOut { get; set; }

        [Required(ErrorMessage = "Rate is required.")]
        public new decimal? Rate { get; set; }
    }
}
