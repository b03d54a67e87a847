using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// IsDefault has no constraint, so several rows, even for one company, can be marked default at
    /// once. Code picking the default must decide which row wins.
    /// </summary>
    [Table("DetailAGroup")]
    public class DetailAGroup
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
