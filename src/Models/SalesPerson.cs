/*
 * Exposes LorroTix.SQLLIteDB.Entity.SalesPerson under the Models namespace, adding no members.
 */
using System;

namespace LorroTix.Models
{
    public class SalesPerson : LorroTix.SQLLIteDB.Entity.SalesPerson
    {
    }
}
