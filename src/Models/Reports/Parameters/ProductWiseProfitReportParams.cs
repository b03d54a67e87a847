/*
 * Holds the product-wise profit filter as properties over private fields, written through the
 * inherited SetProperty. No member carries a validation attribute, so nothing here ties To to
 * From.
 */
using System;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the product-wise profit report.
    /// </summary>
    public class ProductWiseProfitReportParams : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        /// <summary>
        /// Null until assigned; changing an element in place bypasses the setter.
        /// </summary>
        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        /// <summary>
        /// CustomerId and Customer are separate fields, and setting one does not change the other,
        /// so whoever sets one must keep the other in step.
        /// </summary>
        private int? customerId;

        public int? CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        private Contact customer;

        public Contact Customer
        {
            get { return customer; }
            set { SetProperty(ref customer, value); }
        }

        /// <summary>
        /// Nullable, so an unset product, category or brand filter is null rather than 0.
        /// </summary>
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

        private DateTime from;

        public DateTime From
        {
            get { return from; }
            set { SetProperty(ref from, value); }
        }

        private DateTime to;

        public DateTime To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }
    }
}
