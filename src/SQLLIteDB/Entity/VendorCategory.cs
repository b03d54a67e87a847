/*
 * Maps a vendor category to the "VendorCategory" table; the caller supplies Id, and ContactType is
 * a plain integer.
 */
using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    [Table("VendorCategory")]
    public class VendorCategory : LorroTix.Models.BaseModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public int ContactType { get; set; }

        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
