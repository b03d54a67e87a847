/*
 * Backs a customer add/edit form. It loads the lookup lists (countries, currencies, series,
 * customer categories, and sub-areas only when SalesGeographyEnable is set). When given a
 * customer, it reloads that customer and matches its stored ids against those lists to preselect
 * the pickers. Each Selected* setter writes both the id and the object into Customer, so picks
 * reach the model that saving sends. Saving validates, fills an empty code with a proposed number,
 * then edits or adds by Id, broadcasts the result, stores it and navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using LorroTix.Models;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    public class CustomerFormViewModel : ViewModelBase
    {
        readonly ICustomerService _customerService;
        readonly ICountryService _countryService;
        readonly ICurrencyService _currencyService;
        readonly ISubAreaService _subAreaService;
        readonly ICustomerCategoryService _customerCategoryService;
        private Customer customer;
        private List<Country> countryList;
        private Country selectedCountry;
        private List<Currency> currencyList;
        private Currency selectedCurrency;
        private List<ContactCategory> customerCategoryList;
        private ContactCategory selectedCustomerCategory;
        private List<SubArea> subAreaList;
        private SubArea selectedSubArea;
        private List<string> seriesList;
        private string selectedSeries;

        public Customer Customer
        {
            get { return customer; }
            set { SetProperty(ref customer, value); }
        }

        public List<Country> CountryList
        {
            get { return countryList; }
            set { SetProperty(ref countryList, value); }
        }

        /// <summary>
        /// A null value only clears the picker; Customer.CountryId and Customer.Country keep their
        /// previous values. The same rule holds for the currency, category and sub-area setters
        /// below.
        /// </summary>
        public Country SelectedCountry
        {
            get { return selectedCountry; }
            set
            {
                SetProperty(ref selectedCountry, value);
                if (selectedCountry != null)
                {
                    Customer.CountryId = selectedCountry.Id;
                    Customer.Country = selectedCountry;
                }
            }
        }

        public List<Currency> CurrencyList
        {
            get { return currencyList; }
            set { SetProperty(ref currencyList, value); }
        }

        public Currency SelectedCurrency
        {
            get { return selectedCurrency; }
            set
            {
                SetProperty(ref selectedCurrency, value);
                if (selectedCurrency != null)
                {
                    Customer.CurrencyId = selectedCurrency.Id;
                    Customer.Currency = selectedCurrency;
                }
            }
        }

        public List<ContactCategory> CustomerCategoryList
        {
            get { return customerCategoryList; }
            set { SetProperty(ref customerCategoryList, value); }
        }

        public ContactCategory SelectedCustomerCategory
        {
            get { return selectedCustomerCategory; }
            set
            {
                SetProperty(ref selectedCustomerCategory, value);
                if (selectedCustomerCategory != null)
                {
                    Customer.CustomerCategoryId = selectedCustomerCategory.Id;
                    Customer.CustomerCategory = selectedCustomerCategory;
                }
            }
        }

        public List<SubArea> SubAreaList
        {
            get { return subAreaList; }
            set { SetProperty(ref subAreaList, value); }
        }

        public SubArea SelectedSubArea
        {
            get { return selectedSubArea; }
            set
            {
                SetProperty(ref selectedSubArea, value);
                if (selectedSubArea != null)
                {
                    Customer.SubAreaId = selectedSubArea.Id;
                    Customer.SubArea = selectedSubArea;
                }
            }
        }

        public List<string> SeriesList
        {
            get { return seriesList; }
            set { SetProperty(ref seriesList, value); }
        }

        /// <summary>
        /// Unlike the other pickers, the series is copied into Customer even when null, so clearing
        /// it also clears Customer.Series.
        /// </summary>
        public string SelectedSeries
        {
            get { return selectedSeries; }
            set
            {
                SetProperty(ref selectedSeries, value);
                Customer.Series = selectedSeries;
            }
        }

        public string TextField1Caption { get; set; }

        public CustomerFormViewModel(IConnectionService connectionService, INavigationService navigationService, ICountryService countryService, ICurrencyService currencyService, ISubAreaService subAreaService, IDialogService dialogService, ISettingsService settingService, ICustomerService customerService, ICustomerCategoryService customerCategoryService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Customer starts as an empty instance so the Selected* setters can write into it
            // before InitializeAsync runs. InitializeAsync replaces it when editing.
            Customer = new Customer();
            _customerService = customerService;
            _countryService = countryService;
            _currencyService = currencyService;
            _subAreaService = subAreaService;
            _customerCategoryService = customerCategoryService;
        }

        /// <summary>
        /// These expression-bodied properties build a new Command on every read rather than caching
        /// one.
        /// </summary>
        public ICommand SubAreaChangeCommand => new Command<SelectionChangedEventArgs>(OnSubAreaChange);

        public ICommand SaveCommand => new Command(OnSaveCustomer);

        public ICommand CancelCommand => new Command(OnCancelCustomer);

        /// <summary>
        /// The lookup lists are awaited before the customer is resolved, because the selection
        /// matching below searches them.
        /// </summary>
        public async override Task InitializeAsync(object data)
        {
            isExpanded = true;
            // These captions apply to a new customer. In edit mode Customer is replaced, so the
            // defaults are applied again below when the loaded values are empty.
            Customer.TextField1Caption = "NTN";
            Customer.TextField2Caption = "CNIC";
            CountryList = (await _countryService.GetAllCountry())?.ModelList;
            CurrencyList = (await _currencyService.GetAllCurrency())?.ModelList;
            SeriesList = (await _customerService.GetSeries())?.ModelList;
            CustomerCategoryList = (await _customerCategoryService.GetCustomerCategory())?.ModelList;
            if (SalesGeographyEnable)
            {
                SubAreaList = (await _subAreaService.GetAllSubAreas())?.ModelList;
            }
            using (_dialogService.Loading("Loading"))
            {
                ShowEntry = true;
                PageTitle = "Add Customer";
                if (data != null)
                {
                    PageTitle = "Edit Customer";
                    // Falls back to the passed object when the service returns no response or no
                    // Model. The cast throws if data is not a Customer.
                    Customer = (await _customerService.GetCustomerById((Customer)data))?.Model ?? (Customer)data;
                    if (string.IsNullOrEmpty(Customer.TextField1Caption))
                    {
                        Customer.TextField1Caption = "NTN";
                    }
                    if (string.IsNullOrEmpty(Customer.TextField2Caption))
                    {
                        Customer.TextField2Caption = "CNIC";
                    }
                    // A positive Id marks a record that already exists. ShowEntry is turned off
                    // only in that case.
                    if (Customer.Id > 0)
                    {
                        ShowEntry = false;
                    }
                    // Find returns null when no list item has the stored id. The setter then skips
                    // the write-back, so the stored CountryId is kept.
                    if (Customer?.CountryId != null)
                    {
                        SelectedCountry = CountryList?.Find(a => a.Id == Customer?.CountryId);
                    }
                    if (Customer?.CurrencyId != null)
                    {
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == Customer?.CurrencyId);
                    }
                    if (Customer?.CustomerCategoryId != null)
                    {
                        SelectedCustomerCategory = CustomerCategoryList?.Find(a => a.Id == Customer?.CustomerCategoryId);
                    }
                    // Sub-areas are matched only when SalesGeographyEnable is set, since
                    // SubAreaList is loaded only in that case.
                    if (SalesGeographyEnable)
                    {
                        if (Customer.SubAreaId != null)
                        {
                            SelectedSubArea = SubAreaList?.Find(s => s.Id == Customer?.SubAreaId);
                        }
                    }
                }
                else
                {
                    // For a new customer the currency is preselected from CurrencyId. CurrencyId
                    // is also assigned directly, so the id is set even when the list has no match
                    // and the setter writes nothing.
                    SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                    Customer.CurrencyId = CurrencyId;
                }
            }
        }

        private void OnSubAreaChange(SelectionChangedEventArgs e)
        {
            // An empty combo text clears the picker. Because the setter ignores null,
            // Customer.SubAreaId and Customer.SubArea keep their earlier values.
            if (e.Value == "")
            {
                SelectedSubArea = null;
            }
        }

        /// <summary>
        /// An async void command handler, so exceptions from the awaited service calls are not
        /// returned to any caller. Each branch below hides the dialog and resets IsBusy itself.
        /// </summary>
        private async void OnSaveCustomer()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;

            var response = Customer.ValidateProperties();
            // The form stays expanded only while validation fails, keeping the invalid fields
            // visible.
            isExpanded = !response;
            if (response)
            {
                // The exchange rate is forced to 1 on every save, whatever was loaded.
                Customer.ExchangeRate = 1;
                ResponseModel<Customer> dbCust;
                if (string.IsNullOrEmpty(Customer.Code))
                {
                    // The code is filled only when empty. If the service returns no response, Code
                    // stays null and the record is still sent.
                    Customer.Code = (await _customerService.GetProposedNumber())?.JsonResult;
                }
                // A positive Id means edit and zero or less means add, using the same rule that
                // hid the entry field during loading.
                dbCust = Customer.Id > 0 ? await _customerService.EditCustomer(Customer) : await _customerService.AddCustomer(Customer);
                // Both 201 Created and 200 OK count as success.
                if (dbCust.StatusCode == HttpStatusCode.Created || dbCust.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message name is chosen from the local Customer.Id before any server id
                    // is applied. A new record sends "AddCustomer" with the server's model as
                    // payload.
                    MessagingCenter.Send(this, Customer.Id > 0 ? "UpdateCustomer" : "AddCustomer", dbCust?.Model);
                    _customerService.Save(dbCust?.Model);
                    // The dialog is hidden only after navigation completes, so it stays up during
                    // the transition.
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    // Lists the server errors joined by commas when present, otherwise falls back
                    // to the text of ResponseError.
                    _dialogService.ShowToast(dbCust.Errors != null ? string.Join(",", dbCust.Errors.ToList()) : dbCust.ResponseError.ToString());
                }
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
            }
        }

        private async void OnCancelCustomer()
        {
            // The loading dialog is disposed when the using block ends, after the back navigation
            // completes.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }
    }
}
