using System;

namespace LorroTix.Models
{
    public class Customer : LorroTix.SQLLIteDB.Entity.Customer
    {
        private string currencyCode;

        public string CurrencyCode
        {
            get { return currencyCode; }
            set { SetProperty(ref currencyCode, value); }
        }

        private string currencySymbol;

        public string CurrencySymbol
        {
            get { return currencySymbol; }
            set { SetProperty(ref currencySymbol, value); }
        }

        private ContactCategory customerCategory;

        public ContactCategory CustomerCategory
        {
            get { return customerCategory; }
            set { SetProperty(ref customerCategory, value); }
        }

        private int? customerCategoryId;

        public int? CustomerCategoryId
        {
            get { return customerCategoryId; }
            set { SetProperty(ref customerCategoryId, value); }
        }

        private string series;

        public string Series
        {
            get { return series; }
            set { SetProperty(ref series, value); }
        }

        private SubArea subArea;

        public SubArea SubArea
        {
            get { return subArea; }
            set { SetProperty(ref subArea, value); }
        }

        private int subAreaId;

        public int SubAreaId
        {
            get { return subAreaId; }
            set { SetProperty(ref subAreaId, value); }
        }

        private string textField1Caption;

        public string TextField1Caption
        {
            get { return textField1Caption; }
            set { SetProperty(ref textField1Caption, value); }
        }

        private string textField2Caption;

        public string TextField2Caption
        {
            get { return textField2Caption; }
            set { SetProperty(ref textField2Caption, value); }
        }
    }
}
