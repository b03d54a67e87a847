/*
 * Holds one received line of a purchase receipt as a bindable model: the product, quantity, batch,
 * serial number, two detail groups and display state. Every property writes through SetProperty
 * from BaseModel with its backing field passed by ref. It has no price, discount or tax fields,
 * only what was received. Product and Quantity are Required, so DataAnnotations validation fails
 * while either is null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class PurchaseReceiptDetail : BaseModel
    {
        /// <summary>
        /// The Batch object and BatchId are set separately; a null BatchId leaves the line without
        /// a batch id regardless of Batch.
        /// </summary>
        private Batch batch;

        public Batch Batch
        {
            get { return batch; }
            set { SetProperty(ref batch, value); }
        }

        private int? batchId;

        public int? BatchId
        {
            get { return batchId; }
            set { SetProperty(ref batchId, value); }
        }

        private string borderColor;

        /// <summary>
        /// Stored as given. Nothing here derives it from DisplayError or any other property.
        /// </summary>
        public string BorderColor
        {
            get { return borderColor; }
            set { SetProperty(ref borderColor, value); }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        private DetailAGroup detailAGroup;

        public DetailAGroup DetailAGroup
        {
            get { return detailAGroup; }
            set { SetProperty(ref detailAGroup, value); }
        }

        private int? detailAGroupId;

        public int? DetailAGroupId
        {
            get { return detailAGroupId; }
            set { SetProperty(ref detailAGroupId, value); }
        }

        private DetailBGroup detailBGroup;

        public DetailBGroup DetailBGroup
        {
            get { return detailBGroup; }
            set { SetProperty(ref detailBGroup, value); }
        }

        private int? detailBGroupId;

        public int? DetailBGroupId
        {
            get { return detailBGroupId; }
            set { SetProperty(ref detailBGroupId, value); }
        }

        private bool displayError;

        /// <summary>
        /// Only stored; setting it changes no other property in this class.
        /// </summary>
        public bool DisplayError
        {
            get { return displayError; }
            set { SetProperty(ref displayError, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private string myQuantity;

        /// <summary>
        /// A string separate from the decimal Quantity, with no conversion between them here.
        /// </summary>
        public string MyQuantity
        {
            get { return myQuantity; }
            set { SetProperty(ref myQuantity, value); }
        }

        private Product product;

        /// <summary>
        /// Validation fails when Product is null even if ProductId is set.
        /// </summary>
        [Required(ErrorMessage = "Product is required.")]
        public Product Product
        {
            get { return product; }
            set { SetProperty(ref product, value); }
        }

        private int productId;

        public int ProductId
        {
            get { return productId; }
            set { SetProperty(ref productId, value); }
        }

        private Guid? purchaseReceiptDetialGUID;

        /// <summary>
        /// Null until assigned; nothing in this class creates a Guid.
        /// </summary>
        public Guid? PurchaseReceiptDetialGUID
        {
            get { return purchaseReceiptDetialGUID; }
            set { SetProperty(ref purchaseReceiptDetialGUID, value); }
        }

        private int purchaseReceiptId;

        /// <summary>
        /// Links the line back to its receipt header, reading 0 until set.
        /// </summary>
        public int PurchaseReceiptId
        {
            get { return purchaseReceiptId; }
            set { SetProperty(ref purchaseReceiptId, value); }
        }

        private decimal? quantity;

        /// <summary>
        /// For a decimal? only null fails RequiredAttribute, so a quantity of 0 is accepted.
        /// </summary>
        [Required(ErrorMessage = "Quantity is required.")]
        public decimal? Quantity
        {
            get { return quantity; }
            set { SetProperty(ref quantity, value); }
        }

        private string quantityCalculation;

        public string QuantityCalculation
        {
            get { return quantityCalculation; }
            set { SetProperty(ref quantityCalculation, value); }
        }

        private string serialNumber;

        /// <summary>
        /// Carries no Required attribute, so null or empty passes validation.
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }
            set { SetProperty(ref serialNumber, value); }
        }
    }
}
