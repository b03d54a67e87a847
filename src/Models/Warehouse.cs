using System;
using System.Collections.Generic;

namespace LorroTix.Models
{
    public class Warehouse : BaseModel
    {
        private List<Branch> branches;

        public List<Branch> Branches
        {
            get { return branches; }
            set { SetProperty(ref branches, value); }
        }

        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        private Country country;

        public Country Country
        {
            get { return country; }
            set { SetProperty(ref country, value); }
        }

        private int countryId;

        public int CountryId
        {
            get { return countryId; }
            set { SetProperty(ref countryId, value); }
        }

        private int? id;

        public int? Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private bool isDefault;

        public bool IsDefault
        {
            get { return isDefault; }
            set { SetProperty(ref isDefault, value); }
        }
    }
}
