using System;
using System.Collections.Generic;

namespace LorroTix.Models
{
    public class Vendor : BaseModel
    {
        private string address1;

        public string Address1
        {
            get { return address1; }
            set { SetProperty(ref address1, value); }
        }

        private string address2;

        public string Address2
        {
            get { return address2; }
            set { SetProperty(ref address2, value); }
        }

        private DateTime asOfDate;

        public DateTime AsOfDate
        {
            get { return asOfDate; }
            set { SetProperty(ref asOfDate, value); }
        }

        private string city;

        public string City
        {
            get { return city; }
            set { SetProperty(ref city, value); }
        }

        private string code;

        public string Code
        {
            get { return code; }
            set { SetProperty(ref code, value); }
        }

        private Guid companyId;

        public Guid CompanyId
        {
            get { return companyId; }
            set { SetProperty(ref companyId, value); }
        }

        private int contactCategoryId;

        public int ContactCategoryId
        {
            get { return contactCategoryId; }
            set { SetProperty(ref contactCategoryId, value); }
        }

        private string contactPerson;

        public string ContactPerson
        {
            get { return contactPerson; }
            set { SetProperty(ref contactPerson, value); }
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

        private decimal creditLimit;

        public decimal CreditLimit
        {
            get { return creditLimit; }
            set { SetProperty(ref creditLimit, value); }
        }

        private double creditLimitDays;

        public double CreditLimitDays
        {
            get { return creditLimitDays; }
            set { SetProperty(ref creditLimitDays, value); }
        }

        private Currency currency;

        public Currency Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }

        private string currencyCode;

        public string CurrencyCode
        {
            get { return currencyCode; }
            set { SetProperty(ref currencyCode, value); }
        }

        private int currencyId;

        public int CurrencyId
        {
            get { return currencyId; }
            set { SetProperty(ref currencyId, value); }
        }

        private string currencySymbol;

        public string CurrencySymbol
        {
            get { return currencySymbol; }
            set { SetProperty(ref currencySymbol, value); }
        }

        private List<CustomFieldValue> customFieldValues;

        public List<CustomFieldValue> CustomFieldValues
        {
            get { return customFieldValues; }
            set { SetProperty(ref customFieldValues, value); }
        }

        private decimal? discountInPercent;

        public decimal? DiscountInPercent
        {
            get { return discountInPercent; }
            set { SetProperty(ref discountInPercent, value); }
        }

        private string displayName;

        public string DisplayName
        {
            get { return displayName; }
            set { SetProperty(ref displayName, value); }
        }

        private string email;

        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }

        private decimal exchangeRate;

        public decimal ExchangeRate
        {
            get { return exchangeRate; }
            set { SetProperty(ref exchangeRate, value); }
        }

        private string fax;

        public string Fax
        {
            get { return fax; }
            set { SetProperty(ref fax, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private bool isNew;

        public bool IsNew
        {
            get { return isNew; }
            set { SetProperty(ref isNew, value); }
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

        private decimal opening;

        public decimal Opening
        {
            get { return opening; }
            set { SetProperty(ref opening, value); }
        }

        private string phone;

        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }

        private string printName;

        public string PrintName
        {
            get { return printName; }
            set { SetProperty(ref printName, value); }
        }

        private string series;

        public string Series
        {
            get { return series; }
            set { SetProperty(ref series, value); }
        }

        private string state;

        public string State
        {
            get { return state; }
            set { SetProperty(ref state, value); }
        }

        private DateTime syncDate;

        public DateTime SyncDate
        {
            get { return syncDate; }
            set { SetProperty(ref syncDate, value); }
        }

        private string textField1Caption;

        public string TextField1Caption
        {
            get { return textField1Caption; }
            set { SetProperty(ref textField1Caption, value); }
        }

        private decimal textField1Value;

        public decimal TextField1Value
        {
            get { return textField1Value; }
            set { SetProperty(ref textField1Value, value); }
        }

        private string textField2Caption;

        public string TextField2Caption
        {
            get { return textField2Caption; }
            set { SetProperty(ref textField2Caption, value); }
        }

        private decimal textField2Value;

        public decimal TextField2Value
        {
            get { return textField2Value; }
            set { SetProperty(ref textField2Value, value); }
        }

        private ContactCategory vendorCategory;

        public ContactCategory VendorCategory
        {
            get { return vendorCategory; }
            set { SetProperty(ref vendorCategory, value); }
        }

        private int vendorCategoryId;

        public int VendorCategoryId
        {
            get { return vendorCategoryId; }
            set { SetProperty(ref vendorCategoryId, value); }
        }

        private string zip;

        public string Zip
        {
            get { return zip; }
            set { SetProperty(ref zip, value); }
        }
    }
}
