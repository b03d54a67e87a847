using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Links an account to a branch. No unique index covers the pair, so a repeated link is not
    /// rejected.
    /// </summary>
    [Table("BranchBankAccount")]
    public class BranchBankAccount
    {
        /// <summary>
        /// SQLite assigns Id on insert, and SQLite-net writes it back into the object.
        /// </summary>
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
