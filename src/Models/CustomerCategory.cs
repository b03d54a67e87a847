using System;

namespace LorroTix.Models
{
    /// <summary>
    /// App model for a customer category, with all members from the stored entity.
    /// </summary>
    public class CustomerCategory : LorroTix.SQLLIteDB.Entity.CustomerCategory
    {
    }
}
