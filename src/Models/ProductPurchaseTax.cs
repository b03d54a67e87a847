/*
 * Adds the linked Tax object, null until set, to the database purchase-tax entity.
 */
using System;

namespace LorroTix.Models
{
    public class ProductPurchaseTax : LorroTix.SQLLIteDB.Entity.ProductPurchaseTax
    {
        public Tax Tax { get; set; }
    }
}
