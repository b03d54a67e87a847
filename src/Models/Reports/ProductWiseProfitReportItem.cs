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
    }
}
