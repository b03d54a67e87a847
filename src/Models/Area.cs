/*
 * App model for an area, taking all its members from the stored Area entity.
 */
using System;

namespace LorroTix.Models
{
    public class Area : LorroTix.SQLLIteDB.Entity.Area
    {
    }
}
