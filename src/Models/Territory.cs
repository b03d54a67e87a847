/*
 * Exposes the SQLLIteDB Territory entity under Models and adds no members.
 */
using System;

namespace LorroTix.Models
{
    public class Territory : LorroTix.SQLLIteDB.Entity.Territory
    {
    }
}
