/*
 * Adds the linked Tax object, null until set, to the database sale-tax entity.
 */
using System;

namespace LorroTix.Models
{
    public class ProductSaleTax : LorroTix.SQLLIteDB.Entity.ProductSaleTax
    {
        public Tax Tax { get; set; }
    }
}
