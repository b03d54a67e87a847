/*
 * Holds one line of an outgoing transfer: product, batch, quantities, sale price, currency and
 * display flags, tied to its header by TransferOutId. Every setter passes through BaseModel's
 * SetProperty. The members mirror TransferInDetail, except that OutQuantity is a plain decimal and
 * there is one header id instead of two links.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class TransferOutDetail : BaseModel
    {
        /// <summary>
        /// Batch and BatchId are independent, and a null BatchId is allowed.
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

        public string BorderColor
        {
            get { return borderColor; }
            set { SetProperty(ref borderColor, value); }
        }

        private int branchId;

        public int BranchId
        {
            get { return branchId; }
            set { SetProperty(ref branchId, value); }
        }

        private int companyId;

        public int CompanyId
        {
            get { return companyId; }
            set { SetProperty(ref companyId, value); }
        }

        private string currencyCode;

        public string CurrencyCode
        {
            get { return currencyCode; }
            set { SetProperty(ref currencyCode, value); }
        }

        private string currencySymbol;

        public string CurrencySymbol
        {
            get { return currencySymbol; }
            set { SetProperty(ref currencySymbol, value); }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        /// <summary>
        /// DisplayError and BorderColor carry no logic, and nothing in this class sets one from the
        /// other.
        /// </summary>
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
        /// Text kept apart from the decimal Quantity. No parsing between them happens here.
        /// </summary>
        private string myQuantity;

        public string MyQuantity
        {
            get { return myQuantity; }
            set { SetProperty(ref myQuantity, value); }
        }

        private decimal? netAmount;

        public decimal? NetAmount
        {
            get { return netAmount; }
            set { SetProperty(ref netAmount, value); }
        }

        /// <summary>
        /// Non-nullable, so it reads 0 until set. A null OutQuantity coming from a TransferInDetail
        /// has to be handled before it is assigned here.
        /// </summary>
        private decimal outQuantity;

        public decimal OutQuantity
        {
            get { return outQuantity; }
            set { SetProperty(ref outQuantity, value); }
        }

        private Product product;

        /// <summary>
        /// Required on a reference fails only when Product is null. ProductId is neither checked
        /// nor filled from it.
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
        /// Only null fails, so a quantity of 0 or a negative one passes because no Range is
        /// applied.
        /// </summary>
        [Required(ErrorMessage = "Quantity is required.")]
        public decimal? Quantity
        {
            get { return quantity; }
            set { SetProperty(ref quantity, value); }
        }

        /// <summary>
        /// Held as text beside the numeric quantities, and nothing here computes it.
        /// </summary>
        private string quantityCalculation;

        public string QuantityCalculation
        {
            get { return quantityCalculation; }
            set { SetProperty(ref quantityCalculation, value); }
        }

        /// <summary>
        /// ReceivedQuantity and SalePrice are plain decimals that read 0 until assigned.
        /// </summary>
        private decimal receivedQuantity;

        public decimal ReceivedQuantity
        {
            get { return receivedQuantity; }
            set { SetProperty(ref receivedQuantity, value); }
        }

        private decimal salePrice;

        public decimal SalePrice
        {
            get { return salePrice; }
            set { SetProperty(ref salePrice, value); }
        }

        private string serialNumber;

        public string SerialNumber
        {
            get { return serialNumber; }
            set { SetProperty(ref serialNumber, value); }
        }

        /// <summary>
        /// Nullable, so a line may have no GUID, and none is generated here.
        /// </summary>
        private Guid? transferOutDetialGUID;

        public Guid? TransferOutDetialGUID
        {
            get { return transferOutDetialGUID; }
            set { SetProperty(ref transferOutDetialGUID, value); }
        }

        /// <summary>
        /// Defaults to 0 and is not checked against any TransferOut header.
        /// </summary>
        private int transferOutId;

        public int TransferOutId
        {
            get { return transferOutId; }
            set { SetProperty(ref transferOutId, value); }
        }
    }
}
