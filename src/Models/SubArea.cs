/*
 * Exposes the SQLLIteDB SubArea entity under the Models namespace and adds no members.
 */
using System;

namespace LorroTix.Models
{
    public class SubArea : LorroTix.SQLLIteDB.Entity.SubArea
    {
    }
}
