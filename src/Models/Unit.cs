/*
 * Exposes the SQLLIteDB Unit entity under Models and adds no members.
 */
using System;

namespace LorroTix.Models
{
    public class Unit : LorroTix.SQLLIteDB.Entity.Unit
    {
    }
}
