using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// CustomerCategorys, Country and Currency are relationship properties, not columns. SQLite-net
    /// Extensions fills each from its ForeignKey id only on a WithChildren read, and a plain read
    /// leaves them null. CurrencyId is a non-nullable int, so a customer saved without one stores 0
    /// rather than null, unlike CountryId and ContactCategoryId. SQLite does not enforce MaxLength.
    /// </summary>
    [Table("Customer")]
    public class Customer : LorroTix.Models.BaseModel
    {
        /// <summary>
        /// SQLite-net creates each row object through a public parameterless constructor. Keep this
        /// one if other constructors are added, or reading Customer rows will throw.
        /// </summary>
        public Customer() { }

        // <summary>
        /// Gets or sets the Id.
        /// </summary>.
        [PrimaryKey]
        public int Id { get; set; }

        // <summary>
        /// Gets or sets the Name.
        /// </summary>        
        [MaxLength(100)]
        public string Name { get; set; }

        // <summary>
        /// Gets or sets the Code.
        /// </summary>        
        [MaxLength(100)]
        public string Code { get; set; }

        // <summary>
        /// Gets or sets the ContactType.
        /// </summary>        
        public int ContactType { get; set; }

        // <summary>
        /// Gets or sets the Contact Category Id.
        /// </summary>        
        [ForeignKey(typeof(CustomerCategory))]
        public int? ContactCategoryId { get; set; }

        // <summary>
        /// Gets or sets the Customer Category.
        /// </summary>        
        [OneToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public CustomerCategory CustomerCategorys { get; set; }

        // <summary>
        /// Gets or sets the Country Id.
        /// </summary>        
        [ForeignKey(typeof(Country))]
        public int? CountryId { get; set; }

        // <summary>
        /// Gets or sets the Country.
        /// </summary>        
        [OneToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public Country Country { get; set; }

        // <summary>
        /// Gets or sets the Currency Id.
        /// </summary>        
        [ForeignKey(typeof(Currency))]
        public int CurrencyId { get; set; }

        // <summary>
        /// Gets or sets the Currency.
        /// </summary>        
        [OneToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public Currency Currency { get; set; }

        // <summary>
        /// Gets or sets the CompanyId.
        /// </summary>        
        public Guid CompanyId { get; set; }

        // <summary>
        /// Gets or sets the Address 1.
        /// </summary>        
        [MaxLength(1000)]
        public string Address1 { get; set; }

        // <summary>
        /// Gets or sets the Address 2.
        /// </summary>        
        [MaxLength(1000)]
        public string Address2 { get; set; }

        // <summary>
        /// Gets or sets the City.
        /// </summary>        
        [MaxLength(50)]
        public string City { get; set; }

        // <summary>
        /// Gets or sets the State.
        /// </summary>        
        [MaxLength(50)]
        public string State { get; set; }

        // <summary>
        /// Gets or sets the Zip.
        /// </summary>        
        [MaxLength(15)]
        public string Zip { get; set; }

        // <summary>
        /// Gets or sets the ContactPerson.
        /// </summary>        
        [MaxLength(100)]
        public string ContactPerson { get; set; }

        // <summary>
        /// Gets or sets the Email.
        /// </summary>        
        [MaxLength(100)]
        public string Email { get; set; }

        // <summary>
        /// Gets or sets the Phone.
        /// </summary>        
        [MaxLength(15)]
        public string Phone { get; set; }

        // <summary>
        /// Gets or sets the Fax.
        /// </summary>        
        [MaxLength(15)]
        public string Fax { get; set; }

        // <summary>
        /// Gets or sets the Opening.
        /// </summary>        
        public decimal Opening { get; set; }

        // <summary>
        /// Gets or sets the AsOfDate.
        /// </summary>        
        public DateTime? AsOfDate { get; set; }

        // <summary>
        /// Gets or sets the CreditLimit.
        /// </summary>        
        public decimal CreditLimit { get; set; }

        // <summary>
        /// Gets or sets the CreditLimitDays.
        /// </summary>        
        public int CreditLimitDays { get; set; }

        // <summary>
        /// Gets or sets the DisplayName.
        /// </summary>        
        [MaxLength(100)]
        public string DisplayName { get; set; }

        // <summary>
        /// Gets or sets the PrintNames.
        /// </summary>        
        [MaxLength(100)]
        public string PrintName { get; set; }

        // <summary>
        /// Gets or sets the PrintNames.
        /// </summary>        
        [MaxLength(100)]
        public string PrintName1 { get; set; }

        // <summary>
        /// Gets or sets the CNIC.
        /// </summary>        
        [MaxLength(100)]
        public string CNIC { get; set; }

        // <summary>
        /// Gets or sets the DateOfBirth.
        /// </summary>        
        public DateTime? DateOfBirth { get; set; }

        // <summary>
        /// Gets or sets the STN.
        /// </summary>        
        public string STN { get; set; }

        // <summary>
        /// Gets or sets the Exchange Rate.
        /// </summary>        
        public decimal? ExchangeRate { get; set; }

        /// <summary>
        /// IsSync, IsNew and IsDeleted are plain stored flags that this class never sets or filters
        /// on. Readers that must hide deleted customers have to test IsDeleted themselves.
        /// </summary>
        public bool IsSync { get; set; }
        public bool IsNew { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// SQLite-net stores decimal columns such as Opening, CreditLimit, ExchangeRate and
        /// DiscountInPercent as floating-point values, so they round-trip through double precision.
        /// </summary>
        public decimal? DiscountInPercent { get; set; }
        public DateTime? SyncDate { get; set; }
        public DateTime? InsertedDate { get; set; }
        public bool IsActive { get; set; }
        public string TextField2Value { get; set; }
        public string TextField1Value { get; set; }
    }
}
