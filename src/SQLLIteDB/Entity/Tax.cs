using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// In and Out are separate flags, each with its own nullable account id, and nothing here
    /// requires an id when its flag is set. Rate is a decimal that SQLite-net stores as floating
    /// point.
    /// </summary>
    [Table("Tax")]
    public class Tax : LorroTix.Models.BaseModel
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
        /// Gets or sets the Abbreviation.
        /// </summary>        
        public string Abbreviation { get; set; }
        // <summary>
        /// Gets or sets the Rate.
        /// </summary>        
        public decimal Rate { get; set; }
        // <summary>
        /// Gets or sets the In.
        /// </summary>        
        public bool In { get; set; }
        // <summary>
        /// Gets or sets the AccountInId.
        /// </summary>        
        public int? AccountInId { get; set; }
        // <summary>
        /// Gets or sets the Out.
        /// </summary>        
        public bool Out { get; set; }
        // <summary>
        /// Gets or sets the AccountOutId.
        /// </summary>        
        public int? AccountOutId { get; set; }

        // <summary>
        /// Gets or sets the CompanyId.
        /// </summary>        
        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
