using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// IsDefault is not constrained, so more than one row per company can carry it. Whoever reads
    /// the default has to choose among them.
    /// </summary>
    [Table("DetailBGroup")]
    public class DetailBGroup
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
