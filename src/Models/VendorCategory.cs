/*
 * Exposes the SQLLIteDB VendorCategory entity under Models and adds no members.
 */
using System;

namespace LorroTix.Models
{
    public class VendorCategory : LorroTix.SQLLIteDB.Entity.VendorCategory
    {
    }
}
