/*
 * Reuses the stored Zone row as the app model, adding nothing.
 */
using System;

namespace LorroTix.Models
{
    public class Zone : LorroTix.SQLLIteDB.Entity.Zone
    {
    }
}
