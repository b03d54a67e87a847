/*
 * One bindable line of an inventory adjustment, made of a product, a warehouse, an optional batch
 * and groups, a quantity, and its cost and net amount. Setters write their backing fields by
 * passing them by ref to BaseModel's SetProperty. Three members are validated: Product must be
 * set, Quantity must be non-null and WarehouseId must be 1 or more. Cost and NetAmount are stored,
 * not calculated from Quantity here.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class InventoryAdjustmentDetail : BaseModel
    {
        private Batch batch;

        public Batch Batch
        {
            get { return batch; }
            set { SetProperty(ref batch, value); }
        }

        /// <summary>
        /// Nullable, so a line can omit a batch; BatchId and Batch are set independently.
        /// </summary>
        private int? batchId;

        public int? BatchId
        {
            get { return batchId; }
            set { SetProperty(ref batchId, value); }
        }

        private string borderColor;

        public string BorderColor
        {
            get { return borderColor; }
            set { SetProperty(ref borderColor, value); }
        }

        /// <summary>
        /// No rule in this class ties Cost to NetAmount or Quantity.
        /// </summary>
        private decimal cost;

        public decimal Cost
        {
            get { return cost; }
            set { SetProperty(ref cost, value); }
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

        /// <summary>
        /// Null until a caller assigns an identifier; this class generates none.
        /// </summary>
        private Guid? inventoryAdjustmentDetialGUID;

        public Guid? InventoryAdjustmentDetialGUID
        {
            get { return inventoryAdjustmentDetialGUID; }
            set { SetProperty(ref inventoryAdjustmentDetialGUID, value); }
        }

        /// <summary>
        /// A string kept beside the decimal Quantity. Nothing here parses it into Quantity or
        /// formats Quantity into it, so the two can differ.
        /// </summary>
        private string myQuantity;

        public string MyQuantity
        {
            get { return myQuantity; }
            set { SetProperty(ref myQuantity, value); }
        }

        private decimal netAmount;

        public decimal NetAmount
        {
            get { return netAmount; }
            set { SetProperty(ref netAmount, value); }
        }

        private Product product;

        /// <summary>
        /// Checks the Product object, not ProductId. A line with ProductId 7 but a null Product
        /// still fails, and one with a Product but ProductId 0 passes.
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

        private decimal? quantity;

        /// <summary>
        /// Only null fails. Because the value is nullable, an empty entry can differ from 0, and a
        /// quantity of 0 or below passes.
        /// </summary>
        [Required(ErrorMessage = "Quantity is required.")]
        public decimal? Quantity
        {
            get { return quantity; }
            set { SetProperty(ref quantity, value); }
        }

        private string serialNumber;

        public string SerialNumber
        {
            get { return serialNumber; }
            set { SetProperty(ref serialNumber, value); }
        }

        private Warehouse warehouse;

        public Warehouse Warehouse
        {
            get { return warehouse; }
            set { SetProperty(ref warehouse, value); }
        }

        private int warehouseId;

        /// <summary>
        /// The default 0 fails with this message and any id from 1 up passes; the Warehouse object
        /// itself is not checked.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Warehouse is required.")]
        public int WarehouseId
        {
            get { return warehouseId; }
            set { SetProperty(ref warehouseId, value); }
        }
    }
}
