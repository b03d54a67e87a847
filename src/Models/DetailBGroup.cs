/*
 * Adds no members to the SQLite DetailBGroup entity it derives from.
 */
using System;

namespace LorroTix.Models
{
    public class DetailBGroup : LorroTix.SQLLIteDB.Entity.DetailBGroup
    {
    }
}
