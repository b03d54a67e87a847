using SQLite;
using System;
using LorroTix.Enumerations;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Unit has no CompanyId, so its rows are shared by all companies. Measure is stored as its
    /// integer value, so renumbering Measure members remaps saved rows.
    /// </summary>
    [Table("Unit")]
    public class Unit
    {
        // <summary>
        /// Gets or sets the Id.
        /// </summary>.
        [PrimaryKey]
        public int Id { get; set; }

        // <summary>
        /// Gets or sets the Name.
        /// </summary>        
        public string Name { get; set; }

        // <summary>
        /// Gets or sets the Symbol.
        /// </summary>        
        public string Symbol { get; set; }

        // <summary>
        /// Gets or sets the Measure.
        /// </summary>        
        public Measure Measure { get; set; }

        // <summary>
        /// Gets or sets the Active.
        /// </summary>        
        public bool Active { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
