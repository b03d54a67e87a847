/*
 * Exposes the database MasterGroup entity under the Models namespace and adds no members.
 */
using System;

namespace LorroTix.Models
{
    public class MasterGroup : LorroTix.SQLLIteDB.Entity.MasterGroup
    {
    }
}
