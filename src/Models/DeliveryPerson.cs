/*
 * Has the same shape as the SQLite DeliveryPerson entity and adds no members.
 */
using System;

namespace LorroTix.Models
{
    public class DeliveryPerson : LorroTix.SQLLIteDB.Entity.DeliveryPerson
    {
    }
}
