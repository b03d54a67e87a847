/*
 * Extends the database Product entity with extra product data: average cost, brand, category,
 * currency symbol, custom field values, images, several linked accounts, minimum stock level,
 * series, tax id and rate, and purchase and sale tax lists. Most additions are plain
 * auto-properties. Only the two tax collections go through SetProperty, which the entity hierarchy
 * supplies. HsCode and IsMrpExclusiveTax store nothing of their own; they forward to inherited
 * members, so writing either alias changes the entity value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LorroTix.Models
{
    public class Product : LorroTix.SQLLIteDB.Entity.Product
    {
        public decimal AverageCost { get; set; }

        public Brand Brand { get; set; }

        public string CurrencySymbol { get; set; }

        /// <summary>
        /// This list starts empty, so it is never null unless a caller assigns null. The image and
        /// tax collections start null.
        /// </summary>
        public List<CustomFieldValue> CustomFieldValues { get; set; } = new List<CustomFieldValue>();

        public Account ExpenseAccount { get; set; }

        /// <summary>
        /// ExpenseAccountId is the only account key declared here. The sales, discount and
        /// inventory accounts are held only as objects.
        /// </summary>
        public int? ExpenseAccountId { get; set; }

        // The entity's HSCode under the name the product form reads; sent once, as HSCode.
        [Newtonsoft.Json.JsonIgnore]
        public string HsCode { get => HSCode; set => HSCode = value; }

        public Account InventoryAccount { get; set; }

        // The entity's IsMRPExclusiveTax; sent once, under the entity's name.
        [Newtonsoft.Json.JsonIgnore]
        public bool IsMrpExclusiveTax { get => IsMRPExclusiveTax; set => IsMRPExclusiveTax = value; }

        /// <summary>
        /// MinimumStockLevel is nullable, so null, unlike 0, leaves the level unset.
        /// </summary>
        public decimal? MinimumStockLevel { get; set; }

        public ProductCategory ProductCategory { get; set; }

        public ObservableCollection<ProductImage> ProductImages { get; set; }

        public Account PurchaseDiscountAccount { get; set; }

        /// <summary>
        /// Purchase and sale taxes are kept in separate collections of different types, so code
        /// handling both sides must read both.
        /// </summary>
        private ObservableCollection<ProductPurchaseTax> purchaseTaxes;

        public ObservableCollection<ProductPurchaseTax> PurchaseTaxes
        {
            get { return purchaseTaxes; }
            set { SetProperty(ref purchaseTaxes, value); }
        }

        public Account SalesAccount { get; set; }

        public Account SalesDiscountAccount { get; set; }

        private ObservableCollection<ProductSaleTax> saleTaxes;

        public ObservableCollection<ProductSaleTax> SaleTaxes
        {
            get { return saleTaxes; }
            set { SetProperty(ref saleTaxes, value); }
        }

        public string Series { get; set; }

        public int? TaxId { get; set; }

        public decimal? TaxRate { get; set; }
    }
}
