using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Holds copies of the region, zone, territory and area ids and names, so a sub-area can be
    /// shown without joins. Those copies do not follow later renames. The ids are non-nullable, so
    /// an unset level reads as 0. Column names keep the lowercase property names.
    /// </summary>
    [Table("SubArea")]
    public class SubArea
    {
        // <summary>
        /// Gets or sets the Id.
        /// </summary>.
        [PrimaryKey]
        public int Id { get; set; }
        // <summary>
        /// Gets or sets the Name.
        /// </summary>        
        public string Name { get; set; }
        // <summary>
        /// Gets or sets the RegionId.
        /// </summary>        
        public int regionId { get; set; }
        // <summary>
        /// Gets or sets the RegionName.
        /// </summary>        
        public string regionName { get; set; }

        // <summary>
        /// Gets or sets the ZoneId.
        /// </summary>        
        public int zoneId { get; set; }
        // <summary>
        /// Gets or sets the ZoneName.
        /// </summary>        
        public string zoneName { get; set; }
        // <summary>
        /// Gets or sets the TerritoryId.
        /// </summary>        
        public int territoryId { get; set; }
        // <summary>
        /// Gets or sets the TerritoryName.
        /// </summary>        
        public string territoryName { get; set; }
        // <summary>
        /// Gets or sets the AreaId.
        /// </summary>        
        public int areaId { get; set; }
        // <summary>
        /// Gets or sets the AreaName.
        /// </summary>        
        public string areaName { get; set; }

        // <summary>
        /// Gets or sets the CompanyId.
        /// </summary>        
        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
