using SQLite;
using System;
using LorroTix.Enumerations;
using SQLiteNetExtensions.Attributes;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Id comes from the caller, not from SQLite. SQLite-net stores the prices, ConversionFactor
    /// and other decimal columns as floating point, so they round-trip through double.
    /// ProductCategoryId, BasePackingId, BaseProductId and the account ids are plain nullable ints
    /// with no ForeignKey attribute. Nothing loads the related rows or rejects an id without a
    /// match.
    /// </summary>
    [Table("Product")]
    public class Product : LorroTix.Models.BaseModel
    {
        // <summary>
        /// Gets or sets the Id.
        /// </summary>.
        [PrimaryKey]
        public int Id { get; set; }
        // <summary>
        /// Gets or sets the Code.
        /// </summary>        
        public string Code { get; set; }
        // <summary>
        /// Gets or sets the ProductCategory Id.
        /// </summary>        
        public int? ProductCategoryId { get; set; }
        // <summary>
        /// Gets or sets the Number.
        /// </summary>        
        public string Number { get; set; }
        // <summary>
        /// Gets or sets the Barcode.
        /// </summary>        
        public string Barcode { get; set; }
        // <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name { get; set; }
        // <summary>
        /// Gets or sets the BasePackingId.
        /// </summary>        
        public int? BasePackingId { get; set; }
        // <summary>
        /// Gets or sets the ShortName.
        /// </summary>        
        public string ShortName { get; set; }
        // <summary>
        /// Gets or sets the Description.
        /// </summary>        
        public string Description { get; set; }
        // <summary>
        /// Gets or sets the Sku.
        /// </summary>        
        public string SKU { get; set; }
        // <summary>
        /// Gets or sets the BrandName.
        /// </summary>        
        public string BrandName { get; set; }
        // <summary>
        /// Gets or sets the Symbol.
        /// </summary>        
        public string Symbol { get; set; }
        // <summary>
        /// Gets or sets the Precision.
        /// </summary>        
        public int? Precision { get; set; }
        // <summary>
        /// Gets or sets the FractionalUnit.
        /// </summary>        
        public bool FractionalUnit { get; set; }
        // <summary>
        /// Gets or sets the TrackInventory.
        /// </summary>        
        public bool TrackInventory { get; set; }
        // <summary>
        /// Gets or sets the InventoryAccountId.
        /// </summary>        
        public int? InventoryAccountId { get; set; }
        // <summary>
        /// Gets or sets the IsForSale.
        /// </summary>        
        public bool IsForSale { get; set; }
        // <summary>
        /// Gets or sets the SalePrice.
        /// </summary>        
        public decimal SalePrice { get; set; }
        // <summary>
        /// Gets or sets the SalesAccountId.
        /// </summary>        
        public int? SalesAccountId { get; set; }
        // <summary>
        /// Gets or sets the SalesDiscountAccountId.
        /// </summary>        
        public int? SalesDiscountAccountId { get; set; }
        // <summary>
        /// Gets or sets the IsForPurchase.
        /// </summary>        
        public bool IsForPurchase { get; set; }
        // <summary>
        /// Gets or sets the PurchasePrice.
        /// </summary>        
        public decimal PurchasePrice { get; set; }
        // <summary>
        /// Gets or sets the PurchaseDiscountAccountId.
        /// </summary>        
        public int? PurchaseDiscountAccountId { get; set; }
        /// <summary>
        /// Gets or sets the MRP.
        /// </summary>        
        public decimal MaximumRetailPrice { get; set; }
        /// <summary>
        /// Gets or sets the IsMRPExclusiveTax.
        /// </summary>        
        public bool IsMRPExclusiveTax { get; set; }
        // <summary>
        /// Gets or sets the ImageUrl.
        /// </summary>        
        public string ImageUrl { get; set; }
        // <summary>
        /// Gets or sets the Base64ImageString.
        /// </summary>        
        public string Base64ImageString { get; set; }
        /// <summary>
        /// Gets or sets the BaseProductId.
        /// </summary>        
        public int? BaseProductId { get; set; }
        /// <summary>
        /// Gets or sets the BaseVariantId.
        /// </summary>        
        public int? BaseVariantId { get; set; }
        /// <summary>
        /// Gets or sets the ConversionFactor.
        /// </summary>        
        public decimal ConversionFactor { get; set; }
        /// <summary>
        /// Gets or sets the HasCalculationField.
        /// </summary>        
        public bool HasCalculationField { get; set; }
        /// <summary>
        /// Gets or sets the HasBatch.
        /// </summary>        
        public bool HasBatch { get; set; }
        /// <summary>
        /// Gets or sets the IsActive.
        /// </summary>        
        public bool IsActive { get; set; }
        /// <summary>
        /// Gets or sets the IsOpening.
        /// </summary>        
        public bool IsOpening { get; set; }
        /// <summary>
        /// Gets or sets the ShortExpiryDays.
        /// </summary>        
        public int? ShortExpiryDays { get; set; }
        /// <summary>
        /// Gets or sets the BrandId.
        /// </summary>        
        public int? BrandId { get; set; }
        /// <summary>
        /// Gets or sets the ModelNumber.
        /// </summary>        
        public string ModelNumber { get; set; }
        /// <summary>
        /// Gets or sets the HSCode.
        /// </summary>        
        public string HSCode { get; set; }
        /// <summary>
        /// Gets or sets the ShortDescription.
        /// </summary>        
        public string ShortDescription { get; set; }
        /// <summary>
        /// Gets or sets the CatalogContent.
        /// </summary>        
        public string CatalogContent { get; set; }
        /// <summary>
        /// Gets or sets the HasSerialNumber.
        /// </summary>        
        public bool HasSerialNumber { get; set; }

        // <summary>
        /// Gets or sets the CompanyId.
        /// </summary>        
        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
        /// <summary>
        /// Stored as its integer value, so renumbering ProductType members changes the meaning of
        /// rows already saved.
        /// </summary>
        public ProductType ProductType { get; set; }
    }

    /// <summary>
    /// This class has no Table or PrimaryKey attribute, so a table made from it is named
    /// ProductSaleTax. Id becomes a key only if CreateTable is called with CreateFlags.ImplicitPK.
    /// Without that, SQLite-net cannot Get, Update or Delete a row by key or object, and
    /// InsertOrReplace always adds a new row.
    /// </summary>
    public class ProductSaleTax
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int TaxId { get; set; }
        /// <summary>
        /// AppliedOn is stored as its integer value.
        /// </summary>
        public SaleTaxAppliedOn AppliedOn { get; set; }
        /// <summary>
        /// Sort is a stored number only. Rows come back in no set order unless the query orders by
        /// it.
        /// </summary>
        public int Sort { get; set; }
        public string SortIcon { get; set; }

        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }

    /// <summary>
    /// Same shape and key rules as ProductSaleTax, with PurchaseTaxAppliedOn in place of
    /// SaleTaxAppliedOn.
    /// </summary>
    public class ProductPurchaseTax
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int TaxId { get; set; }
        public PurchaseTaxAppliedOn AppliedOn { get; set; }
        public int Sort { get; set; }
        public string SortIcon { get; set; }

        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }

    /// <summary>
    /// No Table or PrimaryKey attribute, as with ProductSaleTax. Any number of rows may share a
    /// ProductId.
    /// </summary>
    public class ProductImage
    {
        public int Id { get; set; }
        public string ImageUrl { get; set; }
        public int ProductId { get; set; }

        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
