using System;

namespace LorroTix.Models
{
    /// <summary>
    /// App model for a branch, taking all its members from the stored Branch entity.
    /// </summary>
    public class Branch : LorroTix.SQLLIteDB.Entity.Branch
    {
    }
}
