/*
 * Exposes LorroTix.SQLLIteDB.Entity.Salesman under the Models namespace, adding no members.
 */
using System;

namespace LorroTix.Models
{
    public class Salesman : LorroTix.SQLLIteDB.Entity.Salesman
    {
    }
}
