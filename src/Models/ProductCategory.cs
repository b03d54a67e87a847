/*
 * Extends the database category entity with a lowercase parentCategoryId that reads 0 until set.
 */
using System;

namespace LorroTix.Models
{
    public class ProductCategory : LorroTix.SQLLIteDB.Entity.ProductCategory
    {
        public int parentCategoryId { get; set; }
    }
}
