/*
 * Maps a vendor to the SQLite table "Vendor" through sqlite-net attributes, with
 * SQLiteNetExtensions linking CurrencyId to a Currency row. MaxLength only sizes the declared
 * column type, which SQLite does not enforce. The Required rule on Name is checked only by
 * DataAnnotations validation.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// The local copy of a vendor, laid out as Customer. Currency is a relationship property,
    /// filled from CurrencyId only on a WithChildren read.
    /// </summary>
    [Table("Vendor")]
    public class Vendor : LorroTix.Models.BaseModel
    {
        /// <summary>
        /// No AutoIncrement, so the caller supplies Id; a plain Insert of an Id that already exists
        /// fails the primary key constraint.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        [MaxLength(100)]
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Name is required.")]
        public string Name { get; set; }
        [MaxLength(100)]
        public string Code { get; set; }

        /// <summary>
        /// The foreign key names VendorCategory, but no relationship property reads it, so a
        /// WithChildren read loads no category.
        /// </summary>
        [ForeignKey(typeof(VendorCategory))]
        public int? ContactCategoryId { get; set; }

        /// <summary>
        /// Unlike the two ids around it, CountryId carries no ForeignKey attribute.
        /// </summary>
        public int? CountryId { get; set; }

        /// <summary>
        /// Non-nullable, so an unset currency is stored as zero.
        /// </summary>
        [ForeignKey(typeof(Currency))]
        public int CurrencyId { get; set; }
        [OneToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public Currency Currency { get; set; }

        public Guid CompanyId { get; set; }

        [MaxLength(1000)]
        public string Address1 { get; set; }
        [MaxLength(1000)]
        public string Address2 { get; set; }
        [MaxLength(50)]
        public string City { get; set; }
        [MaxLength(50)]
        public string State { get; set; }
        [MaxLength(15)]
        public string Zip { get; set; }
        [MaxLength(100)]
        public string ContactPerson { get; set; }
        [MaxLength(100)]
        public string Email { get; set; }
        [MaxLength(15)]
        public string Phone { get; set; }
        [MaxLength(15)]
        public string Fax { get; set; }

        public decimal Opening { get; set; }
        public DateTime? AsOfDate { get; set; }
        public decimal CreditLimit { get; set; }
        public int CreditLimitDays { get; set; }
        public decimal? DiscountInPercent { get; set; }

        [MaxLength(100)]
        public string DisplayName { get; set; }
        [MaxLength(100)]
        public string PrintName { get; set; }
        public string TextField1Value { get; set; }
        public string TextField2Value { get; set; }

        public bool IsSync { get; set; }
        public bool IsNew { get; set; }
        public DateTime? SyncDate { get; set; }
        public bool IsActive { get; set; }
    }
}
