/*
 * Holds one product-in-warehouse stock row for the inventory detail report, with each setter going
 * through the inherited SetProperty. QtyAndSymbol is the only derived value. It joins the quantity
 * and its unit symbol on each read and does not use CurrencyCode or the cost fields.
 */
using System;

namespace LorroTix.Models.Reports
{
    /// <summary>
    /// Stock on hand of one product in a warehouse, with its value when asked for.
    /// </summary>
    public class InventoryDetailReportItem : BaseModel
    {
        private int branchId;

        public int BranchId
        {
            get { return branchId; }
            set { SetProperty(ref branchId, value); }
        }

        private string branchName;

        public string BranchName
        {
            get { return branchName; }
            set { SetProperty(ref branchName, value); }
        }

        private string code;

        public string Code
        {
            get { return code; }
            set { SetProperty(ref code, value); }
        }

        private string productName;

        public string ProductName
        {
            get { return productName; }
            set { SetProperty(ref productName, value); }
        }

        private string productCategoryName;

        public string ProductCategoryName
        {
            get { return productCategoryName; }
            set { SetProperty(ref productCategoryName, value); }
        }

        private string brandName;

        public string BrandName
        {
            get { return brandName; }
            set { SetProperty(ref brandName, value); }
        }

        private string warehouseName;

        public string WarehouseName
        {
            get { return warehouseName; }
            set { SetProperty(ref warehouseName, value); }
        }

        private decimal quantity;

        public decimal Quantity
        {
            get { return quantity; }
            set { SetProperty(ref quantity, value); }
        }

        private string symbol;

        public string Symbol
        {
            get { return symbol; }
            set { SetProperty(ref symbol, value); }
        }

        /// <summary>
        /// Cost and StockValue are both stored as given; this class does not compute StockValue as
        /// Quantity times Cost, so the two can differ if only one is updated.
        /// </summary>
        private decimal cost;

        public decimal Cost
        {
            get { return cost; }
            set { SetProperty(ref cost, value); }
        }

        private decimal stockValue;

        public decimal StockValue
        {
            get { return stockValue; }
            set { SetProperty(ref stockValue, value); }
        }

        /// <summary>
        /// Uses #,0.##, which keeps at most two decimals and drops trailing zeros. For example, a
        /// quantity of 1500 with symbol pcs gives 1,500 pcs, and 3.456 gives 3.46 pcs. A null
        /// symbol leaves a trailing space.
        /// </summary>
        public string QtyAndSymbol
        {
            get { return quantity.ToString("#,0.##") + " " + symbol; }
        }
    }
}
