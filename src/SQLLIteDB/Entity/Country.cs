using SQLite;
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Country has no CompanyId, so one set of rows serves every company. StringLength is a
    /// DataAnnotations validation attribute, and SQLite itself does not enforce column lengths.
    /// </summary>
    [Table("Country")]
    public class Country
    {
        // <summary>
        /// Gets or sets the Id.
        /// </summary>.
        [PrimaryKey]
        public int Id { get; set; }

        // <summary>
        /// Gets or sets the Name.
        /// </summary>        
        [StringLength(100)]
        public string Name { get; set; }

        // <summary>
        /// Gets or sets the IsDefault.
        /// </summary>        
        public bool IsDefault { get; set; }


        // <summary>
        /// Gets or sets the CurrencyId.
        /// </summary>        
        public int? CurrencyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
