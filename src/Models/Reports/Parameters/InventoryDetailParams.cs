/*
 * Holds the inventory detail filter as properties over private fields, each written through the
 * inherited SetProperty. No property carries a validation attribute, and nothing here checks one
 * filter against another, so any mix of values can be built.
 */
using System;
using LorroTix.Enumerations;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the inventory detail reports, with and without stock value.
    /// </summary>
    public class InventoryDetailParams : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        /// <summary>
        /// Null until assigned; writing an element in place does not run the setter, only assigning
        /// a new array does.
        /// </summary>
        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        /// <summary>
        /// Left unset, the date is DateTime.MinValue.
        /// </summary>
        private DateTime asOfDate;

        public DateTime AsOfDate
        {
            get { return asOfDate; }
            set { SetProperty(ref asOfDate, value); }
        }

        /// <summary>
        /// Nullable, so an unset warehouse, product, category or brand filter reads null rather
        /// than 0.
        /// </summary>
        private int? warehouseId;

        public int? WarehouseId
        {
            get { return warehouseId; }
            set { SetProperty(ref warehouseId, value); }
        }

        private int? productId;

        public int? ProductId
        {
            get { return productId; }
            set { SetProperty(ref productId, value); }
        }

        private int? productCategoryId;

        public int? ProductCategoryId
        {
            get { return productCategoryId; }
            set { SetProperty(ref productCategoryId, value); }
        }

        private int? brandId;

        public int? BrandId
        {
            get { return brandId; }
            set { SetProperty(ref brandId, value); }
        }

        private bool showValue;

        public bool ShowValue
        {
            get { return showValue; }
            set { SetProperty(ref showValue, value); }
        }

        /// <summary>
        /// Not nullable: even when ShowValue is false this holds a value, the enum's zero value if
        /// never set.
        /// </summary>
        private StockValueOn stockValueOn;

        public StockValueOn StockValueOn
        {
            get { return stockValueOn; }
            set { SetProperty(ref stockValueOn, value); }
        }
    }
}
