/*
 * Adds no members to the SQLite DetailAGroup entity it derives from.
 */
using System;

namespace LorroTix.Models
{
    public class DetailAGroup : LorroTix.SQLLIteDB.Entity.DetailAGroup
    {
    }
}
