/*
 * Holds the product ledger filter. A product is required through the Range check on ProductId, and
 * To carries an attribute keyed to From.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorroTix.Validations;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the product ledger report.
    /// </summary>
    public class ProductLedgerReportParams : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        private int productId;

        /// <summary>
        /// An int defaults to 0, which is below the range minimum of 1, so a filter with no product
        /// chosen fails with "Product is required."
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Product is required.")]
        public int ProductId
        {
            get { return productId; }
            set { SetProperty(ref productId, value); }
        }

        private int? warehouseId;

        public int? WarehouseId
        {
            get { return warehouseId; }
            set { SetProperty(ref warehouseId, value); }
        }

        /// <summary>
        /// Unlike WarehouseId, this is a plain int with no Range check, so it stays 0 when unset.
        /// </summary>
        private int batchId;

        public int BatchId
        {
            get { return batchId; }
            set { SetProperty(ref batchId, value); }
        }

        private string serialNumber;

        public string SerialNumber
        {
            get { return serialNumber; }
            set { SetProperty(ref serialNumber, value); }
        }

        private DateTime from;

        public DateTime From
        {
            get { return from; }
            set { SetProperty(ref from, value); }
        }

        private DateTime to;

        /// <summary>
        /// The attribute gets the property name only as the string "From", so the compiler does not
        /// catch a rename of From.
        /// </summary>
        [DateEqualGreaterThan("From")]
        public DateTime To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }
    }
}
