using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Name is unique across the whole table, not per company. A second category with the same name
    /// raises a constraint error even for another company.
    /// </summary>
    [Table("ProductCategory")]
    public class ProductCategory : LorroTix.Models.BaseModel
    {
        // <summary>
        /// Gets or sets the Id.
        /// </summary>.
        [PrimaryKey]
        public int Id { get; set; }

        // <summary>
        /// Gets or sets the Name.
        /// </summary>
        [MaxLength(100), Unique]
        public string Name { get; set; }

        public bool IsSync { get; set; }
        public Guid CompanyId { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
