using System;

namespace LorroTix.Models
{
    /// <summary>
    /// A contact category owned by a company Guid, for a contact type stored as an int.
    /// </summary>
    public class ContactCategory
    {
        public Guid CompanyId { get; set; }

        public int ContactType { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }
    }
}
