/*
 * Exposes the database ProductImage entity under the Models namespace and adds no members.
 */
using System;

namespace LorroTix.Models
{
    public class ProductImage : LorroTix.SQLLIteDB.Entity.ProductImage
    {
    }
}
