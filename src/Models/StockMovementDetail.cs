/*
 * Holds one stock movement line: a product and its id, a quantity, a description and an optional
 * GUID. Every setter passes through BaseModel's SetProperty, and ProductId is the only member with
 * a validation rule.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class StockMovementDetail : BaseModel
    {
        private string description;

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private Product product;

        public Product Product
        {
            get { return product; }
            set { SetProperty(ref product, value); }
        }

        private int productId;

        /// <summary>
        /// Range(1, int.MaxValue) makes annotation-based validation reject the int default of 0. An
        /// unset ProductId therefore fails with "Product is required.", while 7 passes. Setting
        /// Product does not fill this in, because the two setters are independent.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Product is required.")]
        public int ProductId
        {
            get { return productId; }
            set { SetProperty(ref productId, value); }
        }

        private int quantity;

        public int Quantity
        {
            get { return quantity; }
            set { SetProperty(ref quantity, value); }
        }

        private Guid? stockMovementDetialGUID;

        public Guid? StockMovementDetialGUID
        {
            get { return stockMovementDetialGUID; }
            set { SetProperty(ref stockMovementDetialGUID, value); }
        }
    }
}
