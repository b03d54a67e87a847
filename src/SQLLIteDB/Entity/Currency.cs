using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Id is supplied by the caller, not generated. Unlike most tables here, Currency has no IsSync
    /// or SyncDate columns, so no per-row sync state is kept.
    /// </summary>
    [Table("Currency")]
    public class Currency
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
        /// Gets or sets the Code.
        /// </summary>        
        public string Code { get; set; }

        // <summary>
        /// Gets or sets the Symbol.
        /// </summary>        
        public string Symbol { get; set; }

        // <summary>
        /// Gets or sets the IsDefault.
        /// </summary>        
        public bool IsDefault { get; set; }

        // <summary>
        /// Gets or sets the CompanyId.
        /// </summary>        
        public Guid CompanyId { get; set; }
    }
}
