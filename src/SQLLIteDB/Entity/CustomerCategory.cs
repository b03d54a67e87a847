using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// SequenceName has no setter, so it is not a column. It is the runtime type name plus "Id":
    /// "CustomerCategoryId" here, or the subclass name for a subclass.
    /// </summary>
    [Table("CustomerCategory")]
    public class CustomerCategory : LorroTix.Models.BaseModel
    {
        // <summary>
        /// Gets or sets the Id.
        /// </summary>.
        [PrimaryKey]
        public int Id { get; set; }

        // <summary>
        /// Gets or sets the Contact Type.
        /// </summary>        
        public int ContactType { get; set; }

        // <summary>
        /// Gets or sets the Name.
        /// </summary>        
        public string Name { get; set; }

        // <summary>
        /// Gets or sets the Company Id.
        /// </summary>        
        public Guid CompanyId { get; set; }

        // <summary>
        /// Gets the SequenceName.
        /// </summary>        
        public string SequenceName { get { return GetType().Name + "Id"; } }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
