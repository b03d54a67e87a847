/*
 * Extends the stored Warehouse row with address, contact and branch fields for screens and the
 * API. WarehouseService copies only Id, Name and IsDefault to and from SQLite, so the extra fields
 * never reach the local table.
 */
using System;
using System.Collections.Generic;

namespace LorroTix.Models
{
    public class Warehouse : LorroTix.SQLLIteDB.Entity.Warehouse
    {
        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public List<Branch> Branches { get; set; }

        public IEnumerable<int> BranchIds { get; set; }

        public string City { get; set; }

        public string ContactPerson { get; set; }

        public Country Country { get; set; }

        public int CountryId { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        public string Phone { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }
    }
}
