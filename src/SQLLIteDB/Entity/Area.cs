using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Region, zone and territory ids and names are copied into each row, not joined. Renaming a
    /// Region leaves regionName unchanged here. The ids are non-nullable, so an unset level reads
    /// as 0 rather than null.
    /// </summary>
    [Table("Area")]
    public class Area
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
        /// Gets or sets the Region Id.
        /// </summary>        
        public int regionId { get; set; }
        // <summary>
        /// Gets or sets the Region Name.
        /// </summary>        
        public string regionName { get; set; }

        // <summary>
        /// Gets or sets the ZoneId.
        /// </summary>        
        public int zoneId { get; set; }
        // <summary>
        /// Gets or sets the zoneName.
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
        /// Gets or sets the CompanyId.
        /// </summary>        
        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
