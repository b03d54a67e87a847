/*
 * Exposes the database OrderBooker entity under the Models namespace and adds no members.
 */
using System;

namespace LorroTix.Models
{
    public class OrderBooker : LorroTix.SQLLIteDB.Entity.OrderBooker
    {
    }
}
