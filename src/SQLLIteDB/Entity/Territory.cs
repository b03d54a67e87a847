using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Region and zone ids and names are copied into each row and do not follow renames of a
    /// Region. The ids are non-nullable, so an unset level reads as 0.
    /// </summary>
    [Table("Territory")]
    public class Territory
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
        /// Gets or sets the CompanyId.
        /// </summary>        
        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
