using System;
using System.Collections.Generic;

namespace LorroTix.Models
{
    public class Warehouse : LorroTix.SQLLIteDB.Entity.Warehouse
    {
        public List<Branch> Branches { get; set; }

        public IEnumerable<int> BranchIds { get; set; }

        public Country Country { get; set; }

        public int CountryId { get; set; }
    }
}
