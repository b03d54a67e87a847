/*
 * Holds one product's sold quantity, revenue, cost and a stored Percentage, plus read-only members
 * that round or format these on each read. Percentage itself is not computed here from Revenue and
 * Cost.
 */
using System;

namespace LorroTix.Models.Reports
{
    /// <summary>
    /// Revenue and cost of one product; Percentage is the profit on cost.
    /// </summary>
    public class ProductWiseProfitReportItem : BaseModel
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

        private decimal revenue;

        public decimal Revenue
        {
            get { return revenue; }
            set { SetProperty(ref revenue, value); }
        }

        private decimal cost;

        public decimal Cost
        {
            get { return cost; }
            set { SetProperty(ref cost, value); }
        }

        private decimal percentage;

        public decimal Percentage
        {
            get { return percentage; }
            set { SetProperty(ref percentage, value); }
        }

        /// <summary>
        /// "#,0.##" keeps at most two decimals, so 2500.5 with "pcs" reads "2,500.5 pcs".
        /// </summary>
        public string QtyAndSymbol
        {
            get { return quantity.ToString("#,0.##") + " " + symbol; }
        }

        /// <summary>
        /// decimal.Round with two places uses banker's rounding by default: 2.345 becomes 2.34, and
        /// 2.355 becomes 2.36.
        /// </summary>
        public decimal RoundCost
        {
            get { return decimal.Round(cost, 2); }
        }

        public decimal RoundRevenue
        {
            get { return decimal.Round(revenue, 2); }
        }

        /// <summary>
        /// Rounds the difference, not the rounded parts. Revenue 1.005 and cost 0.995 give 0.01
        /// here, while RoundRevenue and RoundCost both read 1.00, so their difference would show
        /// 0.00.
        /// </summary>
        public decimal RoundGrossProfit
        {
            get { return decimal.Round(revenue - cost, 2); }
        }
    }
}
