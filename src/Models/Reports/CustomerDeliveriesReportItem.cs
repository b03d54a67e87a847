/*
 * Holds one line of a customer deliveries report. The line carries the branch and customer, the
 * delivery's id, number, date, warehouse and status, and the product with its symbol, precision
 * and quantity. It also has three optional grouping levels (master, detail A and detail B), batch
 * and expiry data, and a preformatted quantity string. Stored values go through the inherited
 * SetProperty, except the auto-properties SaleDeliveryId, SaleDeliveryNumber, Status, BatchNumber
 * and ExpiryDate. Date is normalized to UTC when read. QuantityWithSymbol is set from outside and
 * not computed from Quantity, Symbol and Precision, so it matches them only if the code that fills
 * the row keeps them in step.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Validations;

namespace LorroTix.Models.Reports
{
    public class CustomerDeliveriesReportItem : BaseModel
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
        private int customerId;
        /// <summary>
        /// A CustomerId of 0, the default, fails DataAnnotations validation with the message shown.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Customer is required.")]
        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        private string customerName;

        public string CustomerName
        {
            get { return customerName; }
            set { SetProperty(ref customerName, value); }
        }

        public int SaleDeliveryId { get; set; }
        public string SaleDeliveryNumber { get; set; }

        private DateTime date;

        [Display(Name = "Date")]
        [Required(ErrorMessage = "Date is required.")]
        public DateTime Date
        {
            // Any non-UTC value, including the unset DateTime.MinValue, is converted with
            // ToUniversalTimeWithOffset and written straight back to the field, bypassing
            // SetProperty. Reading the property can therefore change what is stored, and repeated
            // reads skip the conversion once the stored Kind is Utc.
            get 
            { 
                if (date.Kind != DateTimeKind.Utc)
                    date = date.ToUniversalTimeWithOffset();

                return date; 
            }
            set { SetProperty(ref date, value); }
        }

        private int? warehouseId;

        public int? WarehouseId
        {
            get { return warehouseId; }
            set { SetProperty(ref warehouseId, value); }
        }

        private string warehouseName;

        public string WarehouseName
        {
            get { return warehouseName; }
            set { SetProperty(ref warehouseName, value); }
        }

        public SaleDeliveryStatus Status { get; set; }

        private int productId;

        public int ProductId
        {
            get { return productId; }
            set { SetProperty(ref productId, value); }
        }

        private string productCode;

        public string ProductCode
        {
            get { return productCode; }
            set { SetProperty(ref productCode, value); }
        }

        private string productName;

        public string ProductName
        {
            get { return productName; }
            set { SetProperty(ref productName, value); }
        }


        private string symbol;

        public string Symbol
        {
            get { return symbol; }
            set { SetProperty(ref symbol, value); }
        }

        /// <summary>
        /// Precision is stored as given. Nothing in this class applies it to Quantity, which keeps
        /// full decimal precision.
        /// </summary>
        private int precision;

        public int Precision
        {
            get { return precision; }
            set { SetProperty(ref precision, value); }
        }

        private decimal quantity;

        public decimal Quantity
        {
            get { return quantity; }
            set { SetProperty(ref quantity, value); }
        }

        /// <summary>
        /// Each grouping level pairs a nullable id with a name. The names are separate strings and
        /// are not looked up from the ids here, so the two must be set together.
        /// </summary>
        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        private string masterGroupName;

        public string MasterGroupName
        {
            get { return masterGroupName; }
            set { SetProperty(ref masterGroupName, value); }
        }


        private int? detailAGroupId;

        public int? DetailAGroupId
        {
            get { return detailAGroupId; }
            set { SetProperty(ref detailAGroupId, value); }
        }

        private string detailAGroupName;

        public string DetailAGroupName
        {
            get { return detailAGroupName; }
            set { SetProperty(ref detailAGroupName, value); }
        }


        private int? detailBGroupId;

        public int? DetailBGroupId
        {
            get { return detailBGroupId; }
            set { SetProperty(ref detailBGroupId, value); }
        }

        private string detailBGroupName;

        public string DetailBGroupName
        {
            get { return detailBGroupName; }
            set { SetProperty(ref detailBGroupName, value); }
        }

        public string BatchNumber { get; set; }
        /// <summary>
        /// ExpiryDate is an auto-property and, unlike Date, is returned exactly as stored with no
        /// UTC conversion.
        /// </summary>
        public DateTime? ExpiryDate { get; set; }

        private string quantityWithSymbol;

        public string QuantityWithSymbol
        {
            get { return quantityWithSymbol; }
            set { SetProperty(ref quantityWithSymbol, value); }
        }

    }
}
