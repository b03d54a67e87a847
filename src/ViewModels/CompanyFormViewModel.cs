/*
 * Backs a form for creating a company. It holds one Company being edited and loads currency,
 * country, time zone and city lists through the injected services. Each picker selection is copied
 * onto the matching Company fields by its property setter. InitializeAsync has to run first: the
 * change handlers read the lists and the selected country it leaves behind. Choosing a country
 * drives the other pickers: it sets ShowEntry, reloads time zones, and picks the country's
 * currency and default city. Saving validates Company, posts it, refreshes companies, broadcasts
 * "AddCompany", stores the new slug as active and navigates to the main view.
 */
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using ImageCircle.Forms.Plugin.Abstractions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    class CompanyFormViewModel : ViewModelBase
    {
        private readonly ICompanyService _companyService;
        private readonly ICurrencyService _currencyService;
        private readonly ICountryService _countryService;
        /// <summary>
        /// The single Company instance that every selection setter writes into, so those setters
        /// need it to be non-null.
        /// </summary>
        Company company;
        List<Currency> currencyList;
        Currency selectedCurrency;
        List<Country> countryList;
        /// <summary>
        /// Zero-based picker index kept as a string, always one below
        /// Company.FinancialYearStartMonth; for example "6" pairs with month 7, July.
        /// </summary>
        private string _FinancialYearStartIndexNo;
        /// <summary>
        /// Zero-based picker index as a string, one below Company.BusinessId; for example "0" pairs
        /// with BusinessId 1.
        /// </summary>
        private string _BusinessIndexNo;
        Country selectedCountry;
        List<Business> businessList;
        Business selectedBusiness;
        List<City> cityList;
        City selectedCity;
        List<Timezone> timeZoneList;
        Timezone selectedTimeZone;

        public Company Company
        {
            get { return company; }
            set
            {
                SetProperty(ref company, value);
            }
        }
        public List<Currency> CurrencyList
        {
            get { return currencyList; }
            set
            {
                SetProperty(ref currencyList, value);
            }
        }
        public Currency SelectedCurrency
        {
            get { return selectedCurrency; }
            set
            {
                SetProperty(ref selectedCurrency, value);
                // Clearing the currency does not zero the id: CurrencyId falls back to the
                // currency id held in settings, while Currency itself becomes null.
                Company.CurrencyId = selectedCurrency?.Id ?? _settingsService.CurrencyIdSetting;
                Company.Currency = selectedCurrency;
            }
        }
        public List<Country> CountryList
        {
            get { return countryList; }
            set { SetProperty(ref countryList, value); }
        }
        public string FinancialYearStartIndexNo
        {
            get { return _FinancialYearStartIndexNo; }
            set
            {
                SetProperty(ref _FinancialYearStartIndexNo, value);
            }
        }
        public string BusinessIndexNo
        {
            get { return _BusinessIndexNo; }
            set
            {
                SetProperty(ref _BusinessIndexNo, value);
            }
        }
        public Country SelectedCountry
        {
            get { return selectedCountry; }
            set
            {
                SetProperty(ref selectedCountry, value);
                // Company is written only after SetProperty has stored the value, so bound views
                // see the new selection even though Company changes afterwards.
                if (selectedCountry != null)
                {
                    Company.CountryId = selectedCountry?.Id;
                    Company.Country = selectedCountry;
                    // ShowEntry is true only for a country named exactly "Pakistan"; that flag
                    // later decides whether cities are loaded and a default city is picked.
                    if (selectedCountry.Name != "Pakistan")
                    {
                        ShowEntry = false;
                    }
                    else
                    {
                        ShowEntry = true;
                    }
                }
                else
                {
                    // A cleared country sets CountryId to 0 rather than null and leaves ShowEntry
                    // at whatever value it last had.
                    Company.CountryId = 0;
                    Company.Country = null;
                }
            }
        }
        public List<Business> BusinessList
        {
            get { return businessList; }
            set { SetProperty(ref businessList, value); }
        }
        public Business SelectedBusiness
        {
            get { return selectedBusiness; }
            set
            {
                SetProperty(ref selectedBusiness, value);
                // A null selection gives BusinessId 0. The business picker handler writes
                // BusinessId directly and never goes through this setter.
                Company.BusinessId = selectedBusiness != null ? selectedBusiness.Id : 0;
            }
        }
        public List<City> CityList
        {
            get { return cityList; }
            set
            {
                SetProperty(ref cityList, value);
            }
        }
        public City SelectedCity
        {
            get { return selectedCity; }
            set
            {
                SetProperty(ref selectedCity, value);
                // Clearing the city (as a change of country does) clears the company's CityId and
                // City too, as country and time zone reset theirs.
                Company.CityId = selectedCity?.Id;
                Company.City = selectedCity?.Name;
            }
        }
        public List<Timezone> TimeZoneList
        {
            get { return timeZoneList; }
            set { SetProperty(ref timeZoneList, value); }
        }
        public Timezone SelectedTimeZone
        {
            get { return selectedTimeZone; }
            set { SetProperty(ref selectedTimeZone, value);
                // A null time zone zeroes its id and its offset together, so OffsetInMinutes never
                // outlives the time zone it came from.
                if (selectedTimeZone != null)
                {
                    Company.TimezoneId = selectedTimeZone.Id;
                    // The offset is copied from the time zone, so it stays with the Company even
                    // if TimeZoneList is later replaced.
                    Company.OffsetInMinutes = selectedTimeZone.offsetInMinutes;
                    Company.Timezone = selectedTimeZone;
                }
                else
                {
                    Company.TimezoneId = 0;
                    Company.OffsetInMinutes = 0;
                    Company.Timezone = null;
                }
            }
        }

        public CompanyFormViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService,ICompanyService companyService,ICurrencyService currencyService,ICountryService countryService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The base constructor has already run at this point, and CurrencyCode is seeded from
            // settings. Company is assigned before the selection setters can run, because they
            // write into it.
            Company = new Company()
            {
                CurrencyCode= _settingsService.CurrencyCodeSetting
            };
            _companyService = companyService;
            _currencyService = currencyService;
            _countryService = countryService;
        }

        /// <summary>
        /// These getters are expression-bodied, so every read creates a new Command instance.
        /// </summary>
        public ICommand CountryChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnCountryChange);
        public ICommand TermsAndConditionCommand => new Command(OnTermsAndCondition);
        public ICommand CancelCommand => new Command(OnCancelCompany);
        public ICommand SaveCommand => new Command(OnSaveCompany);

        /// <summary>
        /// The loading dialog and IsBusy are set before validation. Each of the three outcomes
        /// hides the dialog and clears IsBusy on its own path.
        /// </summary>
        private async void OnSaveCompany()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            if (Company.ValidateProperties())
            {
                // StartDate and CreatedOn both take today's local date with the time part dropped.
                Company.StartDate = DateTime.Now.Date;
                Company.CreatedOn = DateTime.Now.Date;
                var CompanyResponse = await _companyService.AddNewCompany(Company);
                // The service can report success as either 201 Created or 200 OK, and both are
                // treated as success.
                if (CompanyResponse.StatusCode == HttpStatusCode.Created || CompanyResponse.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // On success IsBusy is cleared before the refresh. The dialog stays up until
                    // the pull, the broadcast, the slug update and the navigation have all
                    // finished.
                    await _companyService.Pull();
                    MessagingCenter.Send(this, "AddCompany", CompanyResponse.Model.Company);
                    // The slug of the company returned by the server becomes the active company in
                    // settings, ahead of the move to MainViewModel.
                    _settingsService.ActiveCompanySetting = CompanyResponse.Model.Company.Slug;
                    await _navigationService.NavigateToAsync<MainViewModel>();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    // When the response carries errors they are joined with commas into one toast;
                    // otherwise the HTTP reason phrase is shown.
                    _dialogService.ShowToast(CompanyResponse.Errors != null ? string.Join(",", CompanyResponse.Errors.ToList()) : CompanyResponse.ReasonPhrase.ToString());
                }
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
            }
        }

        private async void OnCancelCompany()
        {
            // The loading dialog lasts only while the back navigation runs and is disposed when
            // the using block ends.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// The order matters here. The country is picked first, and its id then selects the time
        /// zones, the cities, the currency and finally the default city.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                ShowEntry = false;
                PageTitle = "Create Company";
                var currency = await _currencyService.GetAllCurrencyAPI();
                CurrencyList = currency?.ModelList;

                var country = await _countryService.GetAllCountryAPi();
                CountryList = country?.ModelList;

                // These defaults match the handlers' mappings: business index "0" goes with
                // BusinessId 1, and financial-year index "6" goes with July, month 7.
                BusinessIndexNo = "0";
                Company.BusinessId = 1;

                FinancialYearStartIndexNo = "6";
                Company.FinancialYearStartMonth = 7;

                if (CountryList != null && CountryList.Count > 0)
                {
                    // This goes through the SelectedCountry setter, so the first country flagged
                    // IsDefault also sets CountryId and ShowEntry.
                    SelectedCountry = CountryList.FirstOrDefault(x => x.IsDefault);
                    var timeZone = await _countryService.GetAllTimeZone(SelectedCountry.Id);
                    TimeZoneList = timeZone?.ModelList;
                    // The time zone chosen is the first in the loaded list whose CountryId equals
                    // the selected country's id.
                    SelectedTimeZone = TimeZoneList.FirstOrDefault(x => x.CountryId == SelectedCountry.Id);

                    // Cities are fetched only for this country, so for any other default country
                    // CityList stays null.
                    if (selectedCountry.Name == "Pakistan")
                    {
                        ShowEntry = true;
                        var city = await _countryService.GetAllCity(SelectedCountry.Id);
                        CityList = city?.ModelList;
                    }

                    // A currency is chosen only when the country's CurrencyId exists in
                    // CurrencyList, and the default city is picked only inside this branch while
                    // ShowEntry is true.
                    if (SelectedCountry != null && CurrencyList != null && CurrencyList.Count > 0 && CurrencyList.Any(x => x.Id == SelectedCountry.CurrencyId))
                    {
                        SelectedCurrency = CurrencyList.FirstOrDefault(a => a.Id == selectedCountry.CurrencyId);
                        if (ShowEntry == true)
                        {
                            SelectedCity = CityList.FirstOrDefault(m => m.IsDefault == true);
                        }
                    }
                }

                // Any non-null data re-applies the currency that matches the id Company.CurrencyId
                // holds at this point. If no match is found, the setter falls back to the settings
                // currency id.
                if (data != null)
                {
                    if (Company?.CurrencyId != null)
                    {
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == Company?.CurrencyId);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the chosen month name to a picker index and a one-based month. For example, "March"
        /// gives index "2" and month 3. A null value restores the July default, and any name not
        /// listed lands in the final branch as December, index "11" and month 12.
        /// </summary>
        private void OnFinancialYearStartChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == null)
            {
                FinancialYearStartIndexNo = "6";
                Company.FinancialYearStartMonth = 7;

            }
            else if (e.Value == "January")
            {
                FinancialYearStartIndexNo = "0";
                Company.FinancialYearStartMonth = 1;
            }
            else if (e.Value == "Febuary")
            {
                FinancialYearStartIndexNo = "1";
                Company.FinancialYearStartMonth = 2;
            }
            else if (e.Value == "March")
            {
                FinancialYearStartIndexNo = "2";
                Company.FinancialYearStartMonth = 3;
            }
            else if (e.Value == "April")
            {
                FinancialYearStartIndexNo = "3";
                Company.FinancialYearStartMonth = 4;
            }
            else if (e.Value == "May")
            {
                FinancialYearStartIndexNo = "4";
                Company.FinancialYearStartMonth = 5;
            }
            else if (e.Value == "June")
            {
                FinancialYearStartIndexNo = "5";
                Company.FinancialYearStartMonth = 6;
            }
            else if (e.Value == "July")
            {
                FinancialYearStartIndexNo = "6";
                Company.FinancialYearStartMonth = 7;
            }
            else if (e.Value == "August")
            {
                FinancialYearStartIndexNo = "7";
                Company.FinancialYearStartMonth = 8;
            }
            else if (e.Value == "September")
            {
                FinancialYearStartIndexNo = "8";
                Company.FinancialYearStartMonth = 9;
            }
            else if (e.Value == "October")
            {
                FinancialYearStartIndexNo = "9";
                Company.FinancialYearStartMonth = 10;
            }
            else if (e.Value == "November")
            {
                FinancialYearStartIndexNo = "10";
                Company.FinancialYearStartMonth = 11;
            }
            else
            {
                FinancialYearStartIndexNo = "11";
                Company.FinancialYearStartMonth = 12;
            }
        }

        public ICommand FinancialYearStartChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnFinancialYearStartChange);

        /// <summary>
        /// Maps the chosen business name to a picker index and a one-based BusinessId. For example,
        /// "Hospitality Business" gives "6" and 7. A null value restores the default of "0" and 1,
        /// and an unlisted name leaves both unchanged because there is no final else.
        /// </summary>
        private void OnBusinessChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == null)
            {
                BusinessIndexNo = "0";
                Company.BusinessId = 1;
            }
            else if (e.Value == "General Trading Business")
            {
                BusinessIndexNo = "0";
                Company.BusinessId = 1;
            }
            else if (e.Value == "Services Business")
            {
                BusinessIndexNo = "1";
                Company.BusinessId = 2;
            }
            else if (e.Value == "Online/eCommerce Business")
            {
                BusinessIndexNo = "2";
                Company.BusinessId = 3;
            }
            else if (e.Value == "Non-profit organization")
            {
                BusinessIndexNo = "3";
                Company.BusinessId = 4;
            }
            else if (e.Value == "Distribution Business")
            {
                BusinessIndexNo = "4";
                Company.BusinessId = 5;
            }
            else if (e.Value == "Manufacturing/Production Business")
            {
                BusinessIndexNo = "5";
                Company.BusinessId = 6;
            }
            else if (e.Value == "Hospitality Business")
            {
                BusinessIndexNo = "6";
                Company.BusinessId = 7;
            }
            else if (e.Value == "Other Business")
            {
                BusinessIndexNo = "7";
                Company.BusinessId = 8;
            }
        }

        public ICommand BusinessChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnBusinessChange);

        /// <summary>
        /// Reads the selectedCountry field rather than the event's value, so it acts on whatever
        /// country the property holds when the command fires. An empty value instead clears the
        /// country through its setter.
        /// </summary>
        private async void OnCountryChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value != "")
            {
                // The city is cleared first, so a city from the previous country never stays on
                // the Company.
                SelectedCity = null;
                if (selectedCountry.Name != "Pakistan")
                {
                    ShowEntry = false;
                }
                else
                {
                    ShowEntry = true;
                }

                // Time zones are reloaded only when the country's currency is found in
                // CurrencyList. Otherwise the earlier TimeZoneList is kept and searched below.
                if (SelectedCountry != null && CurrencyList !=null && CurrencyList.Count >0 && CurrencyList.Any(x => x.Id == SelectedCountry.CurrencyId))
                {
                    var timeZone = await _countryService.GetAllTimeZone(SelectedCountry.Id);
                    TimeZoneList = timeZone?.ModelList;
                    SelectedCurrency =  CurrencyList.FirstOrDefault(a => a.Id == selectedCountry.CurrencyId);
                    // CityList is not refetched here, so the default city comes from the list that
                    // InitializeAsync loaded.
                    if (ShowEntry == true && CityList != null)
                    {
                        SelectedCity= CityList.FirstOrDefault(m => m.IsDefault == true);
                    }
                }

                // If no time zone in the current list matches the country, FirstOrDefault returns
                // null and the setter zeroes the time zone fields.
                SelectedTimeZone = TimeZoneList.FirstOrDefault(t => t.CountryId == selectedCountry.Id);
            }
            else
            {
                SelectedCountry = null;
            }
        }
        public ICommand TimeZoneChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnTimezoneChange);
        /// <summary>
        /// Only an empty value is handled, which clears the time zone and zeroes its id and offset.
        /// Any other value changes nothing here.
        /// </summary>
        private async void OnTimezoneChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTimeZone = null;
            }
        }
        private void OnTermsAndCondition(object obj)
        {
            // The command parameter is cast with as. The popup is shown at less than full screen,
            // with its height sized to its content.
            SfPopupLayout popupLayout = obj as SfPopupLayout;
            popupLayout.PopupView.IsFullScreen = false;
            popupLayout.PopupView.AutoSizeMode = AutoSizeMode.Height;
            popupLayout.Show();
        }
    }
}
