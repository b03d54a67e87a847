using SQLite;
using SQLiteNetExtensions.Attributes;
using LorroTix.Enumerations;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Id has no AutoIncrement, so the caller supplies it. Inserting an existing Id fails with a
    /// constraint error, while InsertOrReplace overwrites that row.
    /// </summary>
    [Table("Account")]
    public class Account : LorroTix.Models.BaseModel
    {
        // <summary>
        /// Gets or sets the Id.
        /// </summary>.
        [PrimaryKey]
        public int Id { get; set; }

        public string Code { get; set; }
        // <summary>
        /// Gets or sets the Name.
        /// </summary>        
        public string Name { get; set; }
        // <summary>
        /// Gets or sets the Description.
        /// </summary>        
        public string Description { get; set; }
        // <summary>
        /// Gets or sets the AccountType Id.
        /// </summary>        
        public int? AccountTypeId { get; set; }
        public bool IncludeHomeCurrency { get; set; }
        public int AccountClass { get; set; }
        /// <summary>
        /// SQLite-net stores enums as their integer value, so renumbering AccountGroups or
        /// SystemAccounts members changes the meaning of rows already saved.
        /// </summary>
        public AccountGroups AccountGroupName { get; set; }
        public int AccountGroup { get; set; }
        public SystemAccounts? SystemAccount { get; set; }
        public int Order { get; set; }
        public int CurrencyId { get; set; }
        public bool IsActive { get; set; }
        public bool Hide { get; set; }
        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
