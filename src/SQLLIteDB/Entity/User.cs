using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// The e-mail addresses that have signed in on this device.
    /// </summary>
    [Table("User")]
    public class User
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string EmailAdress { get; set; }
    }
}
