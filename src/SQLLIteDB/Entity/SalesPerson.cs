using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Identical in shape to DeliveryPerson, OrderBooker and Salesman, yet a separate table, so
    /// rows do not carry across. The role flags are stored as given and are not checked. subAreas
    /// is a single string column.
    /// </summary>
    [Table("SalesPerson")]
    public class SalesPerson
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
