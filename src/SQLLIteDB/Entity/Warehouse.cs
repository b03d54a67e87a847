/*
 * The stored warehouse row. WarehouseService writes only Id, Name, IsDefault and CompanyId, which
 * leaves IsSync false and SyncDate null. It filters its reads by CompanyId.
 */
using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    [Table("Warehouse")]
    public class Warehouse : LorroTix.Models.BaseModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Name is required.")]
        public string Name { get; set; }
        public bool IsDefault { get; set; }

        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
