using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Nothing limits IsDefault to one row, so several master groups of one company can be marked
    /// default together. Callers must pick one.
    /// </summary>
    [Table("MasterGroup")]
    public class MasterGroup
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
        /// Gets or sets the IsDefault.
        /// </summary>        
        public bool IsDefault { get; set; }
        // <summary>
        /// Gets or sets the IsActive.
        /// </summary>        
        public bool IsActive { get; set; }

        // <summary>
        /// Gets or sets the CompanyId.
        /// </summary>        
        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
