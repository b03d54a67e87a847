using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// MaxLength only shapes the declared column type. SQLite does not enforce declared lengths, so
    /// longer strings are stored whole and any limit must be checked before saving. CountryName is
    /// marked Ignore, so it is never stored and is null after every read. The ForeignKey on
    /// CompanyId is how Company.Branches finds these rows.
    /// </summary>
    [Table("Branch")]
    public class Branch
    {
        // <summary>
        /// Gets or sets the Id.
        /// </summary>.
        [PrimaryKey]
        public int Id { get; set; }
        // <summary>
        /// Gets or sets the Prefix.
        /// </summary>        
        public string Prefix { get; set; }
        // <summary>
        /// Gets or sets the Name.
        /// </summary>        
        public string Name { get; set; }
        // <summary>
        /// Gets or sets the IsMain.
        /// </summary>        
        public bool IsMain { get; set; }
        // <summary>
        /// Gets or sets the Country Id.
        /// </summary>        
        public int? CountryId { get; set; }
        // <summary>
        /// Gets or sets the Country Name.
        /// </summary>        
        [Ignore]
        public string CountryName { get; set; }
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
        /// Gets or sets the CompanyId.
        /// </summary>        
        [ForeignKey(typeof(Company))]
        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
