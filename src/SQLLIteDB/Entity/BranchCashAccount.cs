using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Links an account to a branch. No unique index covers the pair, so the same link can be
    /// stored twice.
    /// </summary>
    [Table("BranchCashAccount")]
    public class BranchCashAccount
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        // <summary>
        /// Gets or sets the Account Id.
        /// </summary>        
        public int AccountId { get; set; }
        // <summary>
        /// Gets or sets the Branch Id.
        /// </summary>        
        public int BranchId { get; set; }
        // <summary>
        /// Gets or sets the CompanyId.
        /// </summary>        
        public Guid CompanyId { get; set; }
    }
}
