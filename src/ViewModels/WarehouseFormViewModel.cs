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
    /// <summary>
    /// Represents the class to hold the methods and properties for Warehouse page.
    /// </summary>
    class WarehouseFormViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Instance of warehouse service.
        /// </summary>
        private readonly IWarehouseService _warehouseService;

        /// <summary>
        /// Instance of country service.
        /// </summary>
        private readonly ICountryService _countryService;

        /// <summary>
        /// Instance of Warehouse to be added or updated.
        /// </summary>
        private Warehouse warehouse;

        /// <summary>
        /// Country list.
        /// </summary>
        private List<Country> countryList;

        /// <summary>
        /// Selected country.
        /// </summary>
        private Country selectedCountry;

        #endregion

        #region Properties

        /// <summary>
        /// Gets and Sets the Warehouse property.
        /// </summary>
        public Warehouse Warehouse
        {
            get { return warehouse; }
            set { SetProperty(ref warehouse, value); }
        }

        /// <summary>
        /// Gets and sets the value of Country list.
        /// </summary>
        public List<Country> CountryList
        {
            get { return countryList; }
            set { SetProperty(ref countryList, value); }
        }

        /// <summary>
        /// Gets or sets the value of selected CountryId.
        /// </summary>
        public Country SelectedCountry
        {
            get { return selectedCountry; }
            set
            {
                SetProperty(ref selectedCountry, value);
                // A null selection leaves the stored CountryId and Country as they were.
                if (selectedCountry != null)
                {
                    Warehouse.CountryId = selectedCountry.Id;
                    Warehouse.Country = selectedCountry;
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="connectionService">Injected instance of IConnectionService.</param>
        /// <param name="navigationService">Injected instance of INavigationService.</param>
        /// <param name="dialogService">Injected instance of IDialogService.</param>
        /// <param name="settingService">Injected instance of ISettingService.</param>
        /// <param name="countryService">Injected instance of ICountryService.</param>
        /// <param name="warehouseService">Injected instance of IWarehouseService.</param>
        public WarehouseFormViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService,
            ISettingsService settingService, ICountryService countryService, IWarehouseService warehouseService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Starts with an empty Warehouse so the SelectedCountry setter has an object to write
            // to in add mode.
            Warehouse = new Warehouse();
            _countryService = countryService;
            _warehouseService = warehouseService;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets the value of SaveCommand command.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveWarehouse);

        /// <summary>
        /// Gets the value of CancelCommand command.
        /// </summary>
        public ICommand CancelCommand => new Command(OnCancelWarehouse);

        /// <summary>
        /// Gets the value of DefaultCommand command.
        /// </summary>
        public ICommand DefaultCommand => new Command(OnDefaultWarehouse);

        /// <summary>
        /// Method invokes when Default button clicks.
        /// </summary>
        private async void OnDefaultWarehouse()
        {
            using (_dialogService.Loading("Loading"))
            {
                // IsDefault is set locally before the server call and stays set whatever the call
                // returns.
                Warehouse.IsDefault = true;
                await _warehouseService.MarkAsDefault(Warehouse.Id);
                ShowEntry = false;
                _dialogService.ShowToast("Marked as 'Default' successfully.");
            };
        }

        /// <summary>
        /// Method invokes when Cancel button clicks.
        /// </summary>
        private async void OnCancelWarehouse()
        {
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            };
        }

        /// <summary>
        /// Method invokes when Save button clicks.
        /// </summary>
        private async void OnSaveWarehouse()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            if (Warehouse.ValidateProperties())
            {
                // BranchIds must be filled before the add or edit request is built from Warehouse.
                UpdateBranchIds();
                // An Id above 0 means the warehouse already exists on the server, so it is edited.
                // Otherwise it is added.
                var result = Warehouse.Id > 0 ? await _warehouseService.EditWarehouse(Warehouse) : await _warehouseService.AddWarehouse(Warehouse);
                if (result.StatusCode == HttpStatusCode.Created || result.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message name depends on the local Warehouse Id, but the payload is the
                    // model the server returned.
                    MessagingCenter.Send<WarehouseFormViewModel, Warehouse>(this, Warehouse.Id > 0 ? "UpdateWarehouse" : "AddWarehouse", result?.Model);
                    _warehouseService.Save(result?.Model);
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    // A toast appears only when the server gave an error. ResponseError is
                    // preferred, otherwise the error list is joined with commas.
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

        #region Methods

        /// <summary>
        /// Initializes the view with the necessary data.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            // Countries load before the edit data so the SelectedCountry lookup below has a list
            // to search.
            var countryResponse = await _countryService.GetAllCountry();
            CountryList = countryResponse?.ModelList;

            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                // Add mode keeps ShowEntry false. Edit mode shows it only for a warehouse that is
                // not the default.
                ShowEntry = false;
                PageTitle = "Add Warehouse";
                if (data != null)
                {
                    PageTitle = "Edit Warehouse";
                    // data is the tapped Warehouse, and a fresh copy is fetched from the server by
                    // it.
                    var warehouseResponse = await _warehouseService.GetWarehouseById((Warehouse)data);
                    Warehouse = warehouseResponse?.Model ?? (Warehouse)data;
                    ShowEntry = Warehouse.IsDefault ? false : true;
                    // Find returns null when the Id is not in the list, and that leaves the
                    // country fields unchanged.
                    if (Warehouse?.CountryId != null)
                        SelectedCountry = CountryList?.Find(a => a.Id == Warehouse?.CountryId);
                }
            };
        }

        /// <summary>
        /// Method to update branch ids field from the collection of linked branches so that same ids can be sent to server while updating.
        /// </summary>
        private void UpdateBranchIds()
        {
            // An existing warehouse with linked branches sends their Ids. A new warehouse, or one
            // with no branch list, is linked only to the branch from settings.
            if (warehouse.Id > 0 && Warehouse.Branches != null)
                Warehouse.BranchIds = Warehouse.Branches?.Select(x => x.Id);
            else
                Warehouse.BranchIds = new int[] { _settingsService.BranchIdSetting };
        }

        #endregion
    }
}
