using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Same columns as DeliveryPerson, OrderBooker and SalesPerson but stored apart, so a row here
    /// is not visible through those tables. The role flags are plain stored values that nothing
    /// here keeps consistent. subAreas is held as one string.
    /// </summary>
    [Table("Salesman")]
    public class Salesman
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
        /// Gets or sets the IsOrderBooker.
        /// </summary>        
        public bool isOrderBooker { get; set; }
        // <summary>
        /// Gets or sets the IsDeliveryPerson.
        /// </summary>        
        public bool isDeliveryPerson { get; set; }
        // <summary>
        /// Gets or sets the IsSalesman.
        /// </summary>        
        public bool isSalesman { get; set; }
        // <summary>
        /// Gets or sets the Application User Id.
        /// </summary>        
        public string applicationUserId { get; set; }
        // <summary>
        /// Gets or sets the sub areas.
        /// </summary>        
        public string subAreas { get; set; }
        // <summary>
        /// Gets or sets the CompanyId.
        /// </summary>        
        public Guid CompanyId { get; set; }

        public bool IsSync { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
