using SQLite;
using System;

namespace LorroTix.SQLLIteDB.Entity
{
    /// <summary>
    /// Same columns as OrderBooker, Salesman and SalesPerson, but a separate table, so a row here
    /// never appears in those tables. The three role flags are stored values that nothing here
    /// keeps in step with the table a row lives in. subAreas is a single string column.
    /// </summary>
    [Table("DeliveryPerson")]
    public class DeliveryPerson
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
