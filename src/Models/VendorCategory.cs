using System;

namespace LorroTix.Models
{
    public class VendorCategory : BaseModel
    {
        private Guid companyId;

        public Guid CompanyId
        {
            get { return companyId; }
            set { SetProperty(ref companyId, value); }
        }

        private int contactType;

        public int ContactType
        {
            get { return contactType; }
            set { SetProperty(ref contactType, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private bool isSync;

        public bool IsSync
        {
            get { return isSync; }
            set { SetProperty(ref isSync, value); }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private DateTime syncDate;

        public DateTime SyncDate
        {
            get { return syncDate; }
            set { SetProperty(ref syncDate, value); }
        }
    }
}
