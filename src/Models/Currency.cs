using System;

namespace LorroTix.Models
{
    /// <summary>
    /// App model for a currency, taking all its members from the stored Currency entity.
    /// </summary>
    public class Currency : LorroTix.SQLLIteDB.Entity.Currency
    {
    }
}
