/*
 * Holds one line of a purchase order as a bindable model: the product and its ids, quantity and
 * price inputs, discount and tax breakdowns, and the amounts that result. Each property keeps a
 * private backing field, and every write goes through SetProperty inherited from BaseModel, with
 * the field passed by ref so that method does the assignment. No amount is computed here:
 * GrossAmount, TaxAmount, NetAmount and the discount figures hold whatever the caller sets. Price,
 * Product and Quantity carry Required attributes, so DataAnnotations validation rejects the line
 * while any of them is null.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class PurchaseOrderDetail : BaseModel
    {
        /// <summary>
        /// Plain int, so an unset account reads as 0 rather than null, unlike the nullable group
        /// ids below.
        /// </summary>
        private int accountId;

        public int AccountId
        {
            get { return accountId; }
            // The field goes to SetProperty by ref so BaseModel performs the write; assigning
            // accountId directly elsewhere would bypass that method.
            set { SetProperty(ref accountId, value); }
        }

        private string borderColor;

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

        /// <summary>
        /// The DetailAGroup object and DetailAGroupId are stored independently, and setting one
        /// leaves the other unchanged, so callers must keep them in step; the same holds for the B
        /// group pair.
        /// </summary>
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

        /// <summary>
        /// The four discount figures are nullable and unrelated in this class, so null means not
        /// set and is distinct from a discount of 0.
        /// </summary>
        private decimal? discountAmount;

        public decimal? DiscountAmount
        {
            get { return discountAmount; }
            set { SetProperty(ref discountAmount, value); }
        }

        private decimal? discountInAmount;

        public decimal? DiscountInAmount
        {
            get { return discountInAmount; }
            set { SetProperty(ref discountInAmount, value); }
        }

        private decimal? discountInPercent;

        public decimal? DiscountInPercent
        {
            get { return discountInPercent; }
            set { SetProperty(ref discountInPercent, value); }
        }

        private decimal? discountInPrice;

        public decimal? DiscountInPrice
        {
            get { return discountInPrice; }
            set { SetProperty(ref discountInPrice, value); }
        }

        /// <summary>
        /// Replacing the whole collection goes through SetProperty, but adding or removing items
        /// raises only the ObservableCollection's own CollectionChanged. It is null until assigned,
        /// so a caller must create it before adding.
        /// </summary>
        private ObservableCollection<PurchaseOrderDetailDiscount> discounts;

        public ObservableCollection<PurchaseOrderDetailDiscount> Discounts
        {
            get { return discounts; }
            set { SetProperty(ref discounts, value); }
        }

        private string _discountType;

        /// <summary>
        /// Binding paths must use this lowercase name. It is a string here, while
        /// PurchaseOrderDetailDiscount types its discountType as the DiscountType enum, so moving a
        /// value between them needs a conversion.
        /// </summary>
        public string discountType
        {
            get { return _discountType; }
            set { SetProperty(ref _discountType, value); }
        }

        private bool displayError;

        public bool DisplayError
        {
            get { return displayError; }
            set { SetProperty(ref displayError, value); }
        }

        /// <summary>
        /// Non-nullable, so it reads 0 before being set, while NetAmount below is nullable and
        /// reads null.
        /// </summary>
        private decimal grossAmount;

        public decimal GrossAmount
        {
            get { return grossAmount; }
            set { SetProperty(ref grossAmount, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private bool isMRPExclusiveTax;

        public bool IsMRPExclusiveTax
        {
            get { return isMRPExclusiveTax; }
            set { SetProperty(ref isMRPExclusiveTax, value); }
        }

        /// <summary>
        /// Non-nullable decimal that defaults to 0; nothing in this class reads it or
        /// IsMRPExclusiveTax.
        /// </summary>
        private decimal maximumRetailPrice;

        public decimal MaximumRetailPrice
        {
            get { return maximumRetailPrice; }
            set { SetProperty(ref maximumRetailPrice, value); }
        }

        /// <summary>
        /// A string held apart from the decimal Quantity; nothing here parses one into the other.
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

        private decimal? price;

        /// <summary>
        /// For a decimal? RequiredAttribute fails only on null, so a price of 0 passes validation.
        /// </summary>
        [Required(ErrorMessage = "Price is required.")]
        public decimal? Price
        {
            get { return price; }
            set { SetProperty(ref price, value); }
        }

        private Product product;

        /// <summary>
        /// Only the object is checked. A line with ProductId set but Product null still fails
        /// validation.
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

        /// <summary>
        /// Null until assigned; nothing in this class generates a value.
        /// </summary>
        private Guid? purchaseOrderDetialGUID;

        public Guid? PurchaseOrderDetialGUID
        {
            get { return purchaseOrderDetialGUID; }
            set { SetProperty(ref purchaseOrderDetialGUID, value); }
        }

        /// <summary>
        /// Links the line to its order by id only, and reads 0 until set.
        /// </summary>
        private int purchaseOrderId;

        public int PurchaseOrderId
        {
            get { return purchaseOrderId; }
            set { SetProperty(ref purchaseOrderId, value); }
        }

        private decimal? quantity;

        /// <summary>
        /// Null fails validation, while 0 and negative quantities pass.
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

        private decimal? salePrice;

        /// <summary>
        /// Nullable and stored apart from Price; neither is derived from the other.
        /// </summary>
        public decimal? SalePrice
        {
            get { return salePrice; }
            set { SetProperty(ref salePrice, value); }
        }

        private decimal taxAmount;

        public decimal TaxAmount
        {
            get { return taxAmount; }
            set { SetProperty(ref taxAmount, value); }
        }

        /// <summary>
        /// Behaves like Discounts: null until assigned, and item changes are not routed through
        /// SetProperty.
        /// </summary>
        private ObservableCollection<PurchaseOrderDetailTax> taxes;

        public ObservableCollection<PurchaseOrderDetailTax> Taxes
        {
            get { return taxes; }
            set { SetProperty(ref taxes, value); }
        }
    }
}
