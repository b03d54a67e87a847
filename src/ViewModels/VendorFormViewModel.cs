/*
 * Backs an add/edit vendor form. InitializeAsync loads the country, currency, custom field, vendor
 * category and series lists from their services. It then either sets up a new vendor with the
 * base-class CurrencyId, or loads the passed vendor by id and picks the matching list items. The
 * Selected* setters copy each choice into the shared Vendor object, so Vendor must be set before
 * any of them run. SaveCommand validates Vendor, fills in a proposed code when it is empty, edits
 * or adds depending on Id, and broadcasts the saved model through MessagingCenter before
 * navigating back.
 */
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    class VendorFormViewModel : ViewModelBase
    {
        private readonly IVendorService _vendorService;
        private readonly ICountryService _countryService;
        private readonly ICurrencyService _currencyService;
        private readonly ICustomFieldService _customFieldService;
        private readonly IVendorCategoryService _vendorCategoryService;

        /// <summary>
        /// Vendor is the single object the form edits; InitializeAsync may swap it for a loaded
        /// copy, and the selection setters then write into that copy.
        /// </summary>
        private Vendor vendor;
        public Vendor Vendor
        {
            get => vendor;
            set { SetProperty(ref vendor, value); }
        }

        private List<Country> countryList;
        public List<Country> CountryList
        {
            get => countryList;
            set { SetProperty(ref countryList, value); }
        }

        private Country selectedCountry;
        public Country SelectedCountry
        {
            get => selectedCountry;
            set
            {
                // Copies both the id and the object into Vendor; a null selection leaves Vendor's
                // existing country untouched rather than clearing it.
                SetProperty(ref selectedCountry, value);
                if (selectedCountry != null)
                {
                    Vendor.CountryId = selectedCountry.Id;
                    Vendor.Country = selectedCountry;
                }
            }
        }
        private List<CustomField> customFieldList;
        public List<CustomField> CustomFieldList
        {
            get => customFieldList;
            set { SetProperty(ref customFieldList, value); }
        }

        private List<CustomFieldValue> selectedCustomField;
        public List<CustomFieldValue> SelectedCustomField
        {
            get => selectedCustomField;
            set
            {
                // When not null, the whole list replaces Vendor.CustomFieldValues by reference.
                SetProperty(ref selectedCustomField, value);
                if (selectedCustomField != null)
                {
                    Vendor.CustomFieldValues = selectedCustomField;
                }
            }
        }
        private List<Currency> currencyList;
        public List<Currency> CurrencyList
        {
            get => currencyList;
            set { SetProperty(ref currencyList, value); }
        }

        private Currency selectedCurrency;
        public Currency SelectedCurrency
        {
            get => selectedCurrency;
            set
            {
                SetProperty(ref selectedCurrency, value);
                if (selectedCurrency != null)
                {
                    // Same pattern as SelectedCountry: a null selection keeps the vendor's current
                    // currency id and object.
                    Vendor.CurrencyId = selectedCurrency.Id;
                    Vendor.Currency = selectedCurrency;
                }
            }
        }

        private List<ContactCategory> vendorCategoryList;
        public List<ContactCategory> VendorCategoryList
        {
            get => vendorCategoryList;
            set { SetProperty(ref vendorCategoryList, value); }
        }

        private ContactCategory selectedVendorCategory;
        public ContactCategory SelectedVendorCategory
        {
            get => selectedVendorCategory;
            set
            {
                SetProperty(ref selectedVendorCategory, value);
                if (selectedVendorCategory != null)
                {
                    Vendor.VendorCategoryId = selectedVendorCategory.Id;
                    Vendor.VendorCategory = selectedVendorCategory;
                }
            }
        }

        private List<string> seriesList;
        public List<string> SeriesList
        {
            get => seriesList;
            set { SetProperty(ref seriesList, value); }
        }
        private string selectedSeries;
        public string SelectedSeries
        {
            get => selectedSeries;
            set
            {
                // Unlike the other selection setters, a null series is written through and clears
                // Vendor.Series.
                SetProperty(ref selectedSeries, value); 
                Vendor.Series = selectedSeries;
            }
        }

        public VendorFormViewModel(IConnectionService connectionService,
           INavigationService navigationService,
            ICountryService countryService,
            ICurrencyService currencyService,
            ICustomFieldService customFieldService,
            IDialogService dialogService,
            ISettingsService settingService,
            IVendorService vendorService,
            IVendorCategoryService vendorCategoryService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Created before the services are stored so the Selected* setters and InitializeAsync
            // never start from a null Vendor.
            Vendor = new Vendor();
            _vendorService = vendorService;
            _countryService = countryService;
            _currencyService = currencyService;
            _vendorCategoryService = vendorCategoryService;
            _customFieldService = customFieldService;
        }

        #region ICommand
        /// <summary>
        /// Each read of these properties builds a new Command instance; they hold no state of their
        /// own.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveVendor);
        public ICommand CancelCommand => new Command(OnCancelVendor);
        #endregion

        #region OnSaveChangesClicked Method
        private async void OnCancelVendor()
        {
            // The using block disposes the loading dialog once navigation back has finished.
            using (var dialog = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        private async void OnSaveVendor()
        {
            // The dialog shown here is hidden on each of the three exit paths below, and every
            // path also resets IsBusy.
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;

            //check validation
            if (Vendor.ValidateProperties())
            {
                // The exchange rate is set to 1 on every save, whatever value the vendor held.
                Vendor.ExchangeRate = 1;
                if (String.IsNullOrEmpty(Vendor.Code))
                    Vendor.Code = (await _vendorService.GetProposedNumber())?.JsonResult;
                // A positive Id means an existing vendor, so it is edited; an Id of 0 or below
                // adds a new one.
                var result = Vendor.Id > 0
                    ? await _vendorService.EditVendor(Vendor)
                    : await _vendorService.AddVendor(Vendor);
                // Both 201 Created and 200 OK count as success.
                if (result.StatusCode == HttpStatusCode.Created
                ||
                result.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message name is chosen from Vendor.Id after the call: "UpdateVendor"
                    // when it is positive, "AddVendor" otherwise; subscribers receive result.Model
                    // as the argument.
                    MessagingCenter.Send(this, Vendor.Id > 0 ? "UpdateVendor" : "AddVendor", result?.Model);
                    // Navigation back completes before the dialog is hidden.
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    // A toast appears only when the response carries an error. ResponseError takes
                    // precedence over the Errors list, which is joined with commas, so errors "a"
                    // and "b" show "a,b".
                    if (result.ResponseError != null || result.Errors != null)
                        _dialogService.ShowToast(result.ResponseError ?? string.Join(",", result.Errors?.ToList()));
                }
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
            }

        }
        #endregion


        #region Properties
        public ICommand OpeningChangeCommand => new Command(OpeningChange);
        #endregion
        #region Activate/Deactivate Save Button (IsValidForm)
        /// <summary>
        /// Drives IsValidForm from Opening: a value of 250 enables it, while 0 or a negative value
        /// disables it.
        /// </summary>
        public void OpeningChange()
        {
            if (Vendor.Opening > 0)
            {
                IsValidForm = true;
            }
            else
            {
                IsValidForm = false;
            }
        }
        #endregion

        public override async Task InitializeAsync(object data)
        {
            // Default captions for the two text fields of a new vendor.
            Vendor.TextField1Caption = "NTN";
            Vendor.TextField2Caption = "CNIC";

            // The five lists load one after another before the dialog is created, and each is null
            // when its service returns no result.
            var countryResult = await _countryService.GetAllCountry();
            CountryList = countryResult?.ModelList;
            var currecyResult = await _currencyService.GetAllCurrency();
            CurrencyList = currecyResult?.ModelList;
            var customFieldResult = await _customFieldService.GetAllCustomField();
            CustomFieldList = customFieldResult?.ModelList;
            var vendorCategoryResult = await _vendorCategoryService.GetVendorCategory();
            VendorCategoryList = vendorCategoryResult?.ModelList;
            var seriesResult = await _vendorService.GetSeries();
            SeriesList = seriesResult?.ModelList;
            // The dialog is disposed when the setup inside this block ends.
            using (var dialog = _dialogService.Loading("Loading"))
            {
                ShowEntry = true;
                PageTitle = "Add Vendor";
                // Non-null data means edit mode, and data must be a Vendor because it is cast
                // directly.
                if (data != null)
                {
                    PageTitle = "Edit Vendor";
                    var result = await _vendorService.GetVendorById((Vendor)data);
                    // Vendor is replaced by the server copy here (or by the vendor passed in when
                    // no copy comes back), so the caption defaults set above are lost and are
                    // reapplied below only where the server left them empty.
                    Vendor = result?.Model ?? (Vendor)data;
                    if (string.IsNullOrEmpty(Vendor.TextField1Caption))
                    {
                        Vendor.TextField1Caption = "NTN";
                    }
                    if (string.IsNullOrEmpty(Vendor.TextField2Caption))
                    {
                        Vendor.TextField2Caption = "CNIC";
                    }
                    // A vendor with a positive Id hides the entry by setting ShowEntry to false;
                    // otherwise the entry stays shown.
                    if (Vendor.Id > 0)
                    {
                        ShowEntry = false;
                    }
                    // These lookups depend on the lists loaded above. When no item matches, Find
                    // returns null and the setter leaves Vendor's stored id in place.
                    if (Vendor?.CountryId != null)
                    {
                        SelectedCountry = CountryList?.Find(a => a.Id == Vendor?.CountryId);
                    }
                    if (Vendor?.CurrencyId != null)
                    {
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == Vendor?.CurrencyId);
                    }
                    if (Vendor?.VendorCategoryId != null)
                    {
                        SelectedVendorCategory = VendorCategoryList?.Find(a => a.Id == Vendor?.VendorCategoryId);
                    }

                }
                else
                {
                    // For a new vendor, the currency is preselected from the base-class
                    // CurrencyId, and that id is also written directly so Vendor keeps it even
                    // when no list item matches.
                    SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                    Vendor.CurrencyId = CurrencyId;
                }

            }

        }
    }
}
