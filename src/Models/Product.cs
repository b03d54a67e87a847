using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LorroTix.Models
{
    public class Product : LorroTix.SQLLIteDB.Entity.Product
    {
        private decimal averageCost;

        public decimal AverageCost
        {
            get { return averageCost; }
            set { SetProperty(ref averageCost, value); }
        }

        private Brand brand;

        public Brand Brand
        {
            get { return brand; }
            set { SetProperty(ref brand, value); }
        }

        private string currencySymbol;

        public string CurrencySymbol
        {
            get { return currencySymbol; }
            set { SetProperty(ref currencySymbol, value); }
        }

        private List<CustomFieldValue> customFieldValues;

        public List<CustomFieldValue> CustomFieldValues
        {
            get { return customFieldValues; }
            set { SetProperty(ref customFieldValues, value); }
        }

        private Account expenseAccount;

        public Account ExpenseAccount
        {
            get { return expenseAccount; }
            set { SetProperty(ref expenseAccount, value); }
        }

        private int expenseAccountId;

        public int ExpenseAccountId
        {
            get { return expenseAccountId; }
            set { SetProperty(ref expenseAccountId, value); }
        }

        private string hsCode;

        public string HsCode
        {
            get { return hsCode; }
            set { SetProperty(ref hsCode, value); }
        }

        private Account inventoryAccount;

        public Account InventoryAccount
        {
            get { return inventoryAccount; }
            set { SetProperty(ref inventoryAccount, value); }
        }

        private bool isMrpExclusiveTax;

        public bool IsMrpExclusiveTax
        {
            get { return isMrpExclusiveTax; }
            set { SetProperty(ref isMrpExclusiveTax, value); }
        }

        private decimal? minimumStockLevel;

        public decimal? MinimumStockLevel
        {
            get { return minimumStockLevel; }
            set { SetProperty(ref minimumStockLevel, value); }
        }

        private ProductCategory productCategory;

        public ProductCategory ProductCategory
        {
            get { return productCategory; }
            set { SetProperty(ref productCategory, value); }
        }

        private List<ProductImage> productImages;

        public List<ProductImage> ProductImages
        {
            get { return productImages; }
            set { SetProperty(ref productImages, value); }
        }

        private Account purchaseDiscountAccount;

        public Account PurchaseDiscountAccount
        {
            get { return purchaseDiscountAccount; }
            set { SetProperty(ref purchaseDiscountAccount, value); }
        }

        private ObservableCollection<ProductPurchaseTax> purchaseTaxes;

        public ObservableCollection<ProductPurchaseTax> PurchaseTaxes
        {
            get { return purchaseTaxes; }
            set { SetProperty(ref purchaseTaxes, value); }
        }

        private Account salesAccount;

        public Account SalesAccount
        {
            get { return salesAccount; }
            set { SetProperty(ref salesAccount, value); }
        }

        private Account salesDiscountAccount;

        public Account SalesDiscountAccount
        {
            get { return salesDiscountAccount; }
            set { SetProperty(ref salesDiscountAccount, value); }
        }

        private ObservableCollection<ProductSaleTax> saleTaxes;

        public ObservableCollection<ProductSaleTax> SaleTaxes
        {
            get { return saleTaxes; }
            set { SetProperty(ref saleTaxes, value); }
        }

        private string series;

        public string Series
        {
            get { return series; }
            set { SetProperty(ref series, value); }
        }
    }
}
