using System;

namespace LorroTix.Models
{
    /// <summary>
    /// App model for a country, taking all its members from the stored Country entity.
    /// </summary>
    public class Country : LorroTix.SQLLIteDB.Entity.Country
    {
    }
}
