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

        public List<CustomFieldValue> CustomFieldValues { get; set; }

        public Account ExpenseAccount { get; set; }

        public int? ExpenseAccountId { get; set; }

        public string HsCode { get; set; }

        public Account InventoryAccount { get; set; }

        public bool IsMrpExclusiveTax { get; set; }

        public decimal? MinimumStockLevel { get; set; }

        public ProductCategory ProductCategory { get; set; }

        public ObservableCollection<ProductImage> ProductImages { get; set; }

        public Account PurchaseDiscountAccount { get; set; }

        public ObservableCollection<ProductPurchaseTax> PurchaseTaxes { get; set; }

        public Account SalesAccount { get; set; }

        public Account SalesDiscountAccount { get; set; }

        public ObservableCollection<ProductSaleTax> SaleTaxes { get; set; }

        public string Series { get; set; }

        public int? TaxId { get; set; }

        public decimal? TaxRate { get; set; }
    }
}
