/*
 * Holds the state of one discount being applied to a document: the chosen Discount, the amounts
 * and percent it yields, a type string, the owning document's id and type, a price, and a
 * collection of selected discount models. Every property is backed by a field and written through
 * SetProperty. Discount is the only member carrying a validation rule.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class MultipleDiscount : BaseModel
    {
        private Discount discount;

        /// <summary>
        /// Under DataAnnotations validation, a null Discount fails with "Discount is required.";
        /// any non-null object passes.
        /// </summary>
        [Required(ErrorMessage = "Discount is required.")]
        public Discount Discount
        {
            get { return discount; }
            set { SetProperty(ref discount, value); }
        }

        private decimal discountAmount;

        /// <summary>
        /// DiscountAmount and DiscountInPrice are plain decimals that read 0 until set, while
        /// DiscountInAmount, DiscountInPercent and Price are nullable and can stay unset. Code that
        /// sums or compares them must handle null for the nullable ones.
        /// </summary>
        public decimal DiscountAmount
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

        private decimal discountInPrice;

        public decimal DiscountInPrice
        {
            get { return discountInPrice; }
            set { SetProperty(ref discountInPrice, value); }
        }

        private string _discountType;

        /// <summary>
        /// The type is kept as free text, while PurchaseInvoiceDetailDiscount stores its type as a
        /// DiscountType enum. Moving a value between the two needs a conversion.
        /// </summary>
        public string discountType
        {
            get { return _discountType; }
            set { SetProperty(ref _discountType, value); }
        }

        /// <summary>
        /// DocumentId and DocumentType are plain values with no linked object. DocumentId reads 0
        /// until assigned.
        /// </summary>
        private int documentId;

        public int DocumentId
        {
            get { return documentId; }
            set { SetProperty(ref documentId, value); }
        }

        private string documentType;

        public string DocumentType
        {
            get { return documentType; }
            set { SetProperty(ref documentType, value); }
        }

        private decimal? price;

        public decimal? Price
        {
            get { return price; }
            set { SetProperty(ref price, value); }
        }

        /// <summary>
        /// Unlike every other member here, the selected-discount collection starts as an empty
        /// ObservableCollection, so items can be added without creating it first. The setter
        /// replaces the whole collection.
        /// </summary>
        private ObservableCollection<DiscountModel> selectedDiscounts = new ObservableCollection<DiscountModel>();

        public ObservableCollection<DiscountModel> SelectedDiscounts
        {
            get { return selectedDiscounts; }
            set { SetProperty(ref selectedDiscounts, value); }
        }
    }
}
