/*
 * Maps the SyncSetting table in SQLite, where each row pairs a CompanyId with one nullable date
 * per synced entity type, each named with an LMDate suffix.
 */
using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    [Table("SyncSetting")]
    public class SyncSetting
    {
        /// <summary>
        /// SQLite assigns Id on insert because of AutoIncrement, so a new instance can be inserted
        /// with Id left at 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Each date is nullable, so a null column means no date has been stored yet for that
        /// entity type.
        /// </summary>
        public DateTime? CountryLMDate { get; set; }
        public DateTime? TaxLMDate { get; set; }
        public DateTime? AccountLMDate { get; set; }
        public DateTime? MasterGroupLMDate { get; set; }
        public DateTime? RegionLMDate { get; set; }
        public DateTime? ZoneLMDate { get; set; }
        public DateTime? TerritoryLMDate { get; set; }
        public DateTime? AreaLMDate { get; set; }
        public DateTime? SubAreaLMDate { get; set; }
        public DateTime? SalesPersonLMDate { get; set; }
        public DateTime? SalesmanLMDate { get; set; }
        public DateTime? OrderBookerLMDate { get; set; }
        public DateTime? DeliveryPersonLMDate { get; set; }
        public DateTime? DetailGroupALMDate { get; set; }
        public DateTime? DetailGroupBLMDate { get; set; }
        /// <summary>
        /// CompanyId has no Unique attribute, so the table itself allows several rows for one
        /// company.
        /// </summary>
        public Guid CompanyId { get; set; }
        public DateTime? UnitLMDate { get; set; }
        public DateTime? WarehouseLMDate { get; set; }
        public DateTime? CustomerCategoryLMDate { get; set; }
        public DateTime? CurrencyLMDate { get; set; }
        public DateTime? CustomerLMDate { get; set; }
        public DateTime? ProductLMDate { get; set; }
        public DateTime? VendorCategoryLMDate { get; set; }
        public DateTime? VendorLMDate { get; set; }
    }
}
