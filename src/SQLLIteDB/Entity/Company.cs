using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;

namespace LorroTix.SQLLIteDB.Entity
{

    /// <summary>
    /// Id is a Guid primary key without AutoIncrement, so every row needs an Id set before insert.
    /// SQLite-net stores Guid columns as text. Branches carries a SQLite-net Extensions
    /// relationship attribute, so SQLite-net skips it as a column. It is filled from Branch rows
    /// whose CompanyId equals Id only on a GetWithChildren or GetAllWithChildren read. After a
    /// plain Get or Table query it stays null. RegistrationDate has no setter, so SQLite-net does
    /// not map it, and it always returns CreatedOn, including null. CurrencySymbol is a bool flag,
    /// not a symbol string. Deleted, DeletedOn and DeletedById are ordinary columns, and nothing in
    /// this class filters on them. Queries that must skip deleted companies have to test Deleted
    /// themselves. DecimalPlaces, FinancialYearStartMonth, OffsetInMinutes and the PdfTemplate
    /// integers have no range check here and are 0 on a new object. Column names follow property
    /// names as written, such as selectedMonths.
    /// </summary>
    [Table("Company")]
    public class Company : LorroTix.Models.BaseModel
    {
        // <summary>
        /// Gets or sets the Id.
        /// </summary>.
        [PrimaryKey]
        public Guid Id { get; set; }
        // <summary>
        /// Gets or sets the Name.
        /// </summary>        
        public string Name { get; set; }
        // <summary>
        /// Gets or sets the TextField1Value.
        /// </summary>        
        public string TextField1Value { get; set; }
        // <summary>
        /// Gets or sets the TextField2Value.
        /// </summary>        
        public string TextField2Value { get; set; }
        /// <summary>
        /// Gets or sets the TextField1Caption.
        /// </summary>        
        public string TextField1Caption { get; set; }
        /// <summary>
        /// Gets or sets the TextField2Caption.
        /// </summary>        
        public string TextField2Caption { get; set; }
        // <summary>
        /// Gets or sets the Logo.
        /// </summary>        
        public string Logo { get; set; }
        /// <summary>
        /// Gets or sets the Base64ImageString.
        /// </summary>        
        public string Base64ImageString { get; set; }
        // <summary>
        /// Gets or sets the Decimal Places.
        /// </summary>        
        public int DecimalPlaces { get; set; }
        /// <summary>
        /// Gets or sets the Slug.
        /// </summary>        
        public string Slug { get; set; }
        // <summary>
        /// Gets or sets the Owner Id.
        /// </summary>        
        public Guid OwnerId { get; set; }
        /// <summary>
        /// Gets or sets the FinancialYearStartMonth.
        /// </summary>        
        public int FinancialYearStartMonth { get; set; }
        // <summary>
        /// Gets or sets the StartDate.
        /// </summary>        
        public DateTime StartDate { get; set; }
        // <summary>
        /// Gets or sets the Address 1.
        /// </summary>        
        public string Address1 { get; set; }
        // <summary>
        /// Gets or sets the Address 2.
        /// </summary>        
        public string Address2 { get; set; }
        // <summary>
        /// Gets or sets the City.
        /// </summary>        
        public string City { get; set; }
        // <summary>
        /// Gets or sets the CityId.
        /// </summary>        
        public int? CityId { get; set; }
        // <summary>
        /// Gets or sets the Timezone Id.
        /// </summary>        
        public int? TimezoneId { get; set; }
        // <summary>
        /// Gets or sets the OffsetInMinutes.
        /// </summary>        
        public int OffsetInMinutes { get; set; }
        // <summary>
        /// Gets or sets the State.
        /// </summary>        
        public string State { get; set; }
        // <summary>
        /// Gets or sets the Zip.
        /// </summary>        
        public string Zip { get; set; }
        // <summary>
        /// Gets or sets the Country Id.
        /// </summary>        
        public int? CountryId { get; set; }
        // <summary>
        /// Gets or sets the Contact Person.
        /// </summary>        
        public string ContactPerson { get; set; }
        // <summary>
        /// Gets or sets the Email.
        /// </summary>        
        public string Email { get; set; }
        // <summary>
        /// Gets or sets the Phone.
        /// </summary>        
        public string Phone { get; set; }
        // <summary>
        /// Gets or sets the Fax.
        /// </summary>        
        public string Fax { get; set; }
        // <summary>
        /// Gets or sets the Business Id.
        /// </summary>        
        public int BusinessId { get; set; }
        // <summary>
        /// Gets or sets the Currency Id.
        /// </summary>        
        public int CurrencyId { get; set; }
        /// <summary>
        /// Gets or sets the BackDateTransactionLimit.
        /// </summary>        
        public int BackDateTransactionLimit { get; set; }
        /// <summary>
        /// Gets or sets the multi currency.
        /// </summary>        
        public bool MultiCurrency { get; set; }
        /// <summary>
        /// Gets or sets the currencySymbol.
        /// </summary>        
        public bool CurrencySymbol { get; set; }
        /// <summary>
        /// Gets or sets the PackingDetail.
        /// </summary>        
        public bool PackingDetail { get; set; }
        /// <summary>
        /// Gets or sets the ShowOutstandingBalanceOnInvoice.
        /// </summary>        
        public bool ShowOutstandingBalanceOnInvoice { get; set; }
        /// <summary>
        /// Gets or sets the ShowOutstandingBalanceOnPayment.
        /// </summary>        
        public bool ShowOutstandingBalanceOnPayment { get; set; }
        /// <summary>
        /// Gets or sets the ShowProductImageOnQuotation.
        /// </summary>        
        public bool ShowProductImageOnQuotation { get; set; }
        /// <summary>
        /// Gets or sets the ShowProductImageOnInvoice.
        /// </summary>        
        public bool ShowProductImageOnInvoice { get; set; }
        /// <summary>
        /// Gets or sets the Branches.
        /// </summary>        
        /// 
        [OneToMany(CascadeOperations = CascadeOperation.CascadeRead)]
        public List<Branch> Branches { get; set; }
        /// <summary>
        /// Gets or sets the EnableBranch.
        /// </summary>        
        public bool EnableBranch { get; set; }
        /// <summary>
        /// Gets or sets the EnableMasterGroups.
        /// </summary>        
        public bool EnableMasterGroups { get; set; }
        /// <summary>
        /// Gets or sets the EnableMultipleDiscount.
        /// </summary>        
        public bool EnableMultipleDiscount { get; set; }
        /// <summary>
        /// Gets or sets the MasterGroupCaption.
        /// </summary>        
        public string MasterGroupCaption { get; set; }
        /// <summary>
        /// Gets or sets the EnableSalesGeography.
        /// </summary>        
        public bool EnableSalesGeography { get; set; }
        /// <summary>
        /// Gets or sets the EnableOrderBookersOnOrder.
        /// </summary>        
        public bool EnableOrderBookersOnOrder { get; set; }
        /// <summary>
        /// Gets or sets the EnableDeliveryPersonsOnOrder.
        /// </summary>        
        public bool EnableDeliveryPersonsOnOrder { get; set; }
        /// <summary>
        /// Gets or sets the EnableSalesmansOnOrder.
        /// </summary>        
        public bool EnableSalesmansOnOrder { get; set; }
        /// <summary>
        /// Gets or sets the EnableDetailAGroups.
        /// </summary>        
        public bool EnableDetailAGroups { get; set; }
        /// <summary>
        /// Gets or sets the DetailAGroupCaption.
        /// </summary>        
        public string DetailAGroupCaption { get; set; }
        /// <summary>
        /// Gets or sets the EnableDetailBGroups.
        /// </summary>        
        public bool EnableDetailBGroups { get; set; }
        /// <summary>
        /// Gets or sets the DetailBGroupCaption.
        /// </summary>        
        public string DetailBGroupCaption { get; set; }
        /// <summary>
        /// Gets or sets the Created By Id , The Guid Type .
        /// </summary>        
        public Guid? CreatedById { get; set; }
        /// <summary>
        /// Gets or sets the Created On ,The DateTime Type .
        /// </summary>        
        public DateTime? CreatedOn { get; set; }
        /// <summary>
        /// Gets or sets the Created By Ip Address .
        /// </summary>        
        public string CreatedByIpAddress { get; set; }
        /// <summary>
        /// Gets or sets the UpdatedBy Id , The Guid Type .
        /// </summary>        
        public Guid? UpdatedById { get; set; }
        /// <summary>
        /// Gets or sets the UpdatedOn,The DateTime Type .
        /// </summary>        
        public DateTime? UpdatedOn { get; set; }
        /// <summary>
        /// Gets or sets the UpdatedBy Ip Address,The String Type .
        /// </summary>        
        public string UpdatedByIpAddress { get; set; }
        /// <summary>
        /// Gets or sets the Deleted By Id,The Guid Type .
        /// </summary>        
        public Guid? DeletedById { get; set; }
        /// <summary>
        /// Gets or sets the DeletedOn,The DateTime Type .
        /// </summary>        
        public DateTime? DeletedOn { get; set; }
        /// <summary>
        /// Gets or sets the DeletedBy Ip Address,The String Type .
        /// </summary>        
        public string DeletedByIpAddress { get; set; }
        /// <summary>
        /// Gets or sets the Deleted,The Boolean Type .
        /// </summary>        
        public bool Deleted { get; set; }
        /// <summary>
        /// Gets or sets the SelectedPricingPlanId,The Integer Type .
        /// </summary>        
        public int? SelectedPricingPlanId { get; set; }
        /// <summary>
        /// Gets or sets the SelectedYearlyPayment,The Boolean Type .
        /// </summary>        
        public bool SelectedYearlyPayment { get; set; }
        /// <summary>
        /// Gets or sets the SelectedMonths,The Integer Type .
        /// </summary>        
        public int selectedMonths { get; set; }
        /// <summary>
        /// Gets or sets the SaleQuotationsTerms,The String Type .
        /// </summary>        
        public string SaleQuotationsTerms { get; set; }
        /// <summary>
        /// Gets or sets the SaleInvoiceComments,The String Type .
        /// </summary>        
        public string SaleInvoiceComments { get; set; }
        /// <summary>
        /// Gets or sets the IsMasterGroupRequired,The Boolean Type .
        /// </summary>        
        public bool IsMasterGroupRequired { get; set; }
        /// <summary>
        /// Gets the RegistrationDate,The Datetime Type .
        /// </summary>        
        public DateTime? RegistrationDate { get => CreatedOn; }
        /// <summary>
        /// Gets or sets the SaleQuotationPdfTemplate,The Int Type .
        /// </summary>     
        public int SaleQuotationPdfTemplate { set; get; }

        /// <summary>
        /// Gets or sets the SaleInvoicePdfTemplate,The Int Type .
        /// </summary>     
        public int SaleInvoicePdfTemplate { set; get; }

        /// <summary>
        /// Gets or sets the SaleDeliveryPdfTemplate,The Int Type .
        /// </summary>     
        public int SaleDeliveryPdfTemplate { set; get; }

        /// <summary>
        /// Gets or sets the SaleOrderPdfTemplate,The Int Type .
        /// </summary>     
        public int SaleOrderPdfTemplate { set; get; }

        /// <summary>
        /// Gets or sets the CustomerPaymentPdfTemplate,The Int Type .
        /// </summary>     
        public int CustomerPaymentPdfTemplate { set; get; }

        /// <summary>
        /// Gets or sets the PurchaseInvoicePdfTemplate,The Int Type .
        /// </summary>     
        public int PurchaseInvoicePdfTemplate { set; get; }

        /// <summary>
        /// Gets or sets the PurchaseOrderPdfTemplate,The Int Type .
        /// </summary>     
        public int PurchaseOrderPdfTemplate { set; get; }

        /// <summary>
        /// Gets or sets the VendorPaymentPdfTemplate,The Int Type .
        /// </summary>     
        public int VendorPaymentPdfTemplate { set; get; }

        /// <summary>
        /// Gets or sets the SaleReturnPdfTemplate,The Int Type .
        /// </summary>     
        public int SaleReturnPdfTemplate { set; get; }

        /// <summary>
        /// Returns Name, so a company shows by name wherever it is turned into text, such as a
        /// Xamarin.Forms Picker without ItemDisplayBinding. A null Name gives null.
        /// </summary>
        public override string ToString() => Name;
    }
}
