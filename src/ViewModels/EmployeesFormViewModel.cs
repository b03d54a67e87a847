/*
 * Backs an add-or-edit form for a single Employees record. InitializeAsync loads the country,
 * currency, department and designation lists. When it is given an employee, it fetches that
 * employee's server copy and preselects the matching picker items. Each Selected setter writes the
 * chosen item's Id and object onto Employee. Saving validates, edits when Id is positive or adds
 * otherwise, broadcasts the saved model through MessagingCenter and navigates back. Employee must
 * be non-null before any Selected setter runs, which the constructor ensures.
 */
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class EmployeesFormViewModel : ViewModelBase
    {
        #region private property

        /// <summary>
        /// Employee, lookup and designation services; the last four only fill the picker lists in
        /// InitializeAsync.
        /// </summary>
        private readonly IEmployeesService _EmployeeService;
        private readonly ICountryService _countryService;
        private readonly ICurrencyService _currencyService;
        private readonly IDepartmentsService _departmentsService;
        private readonly IDesignationsService _designationsService;
        #endregion
        #region Propert

        private Employees employee;
        public Employees Employee
        {
            get { return employee; }
            set { SetProperty(ref employee, value); }
        }

        private bool showcurrency;
        public bool showCurrency
        {
            get { return showcurrency; }
            set { SetProperty(ref showcurrency, value); }
        }

        private List<Country> countryList;
        public List<Country> CountryList { get => countryList; set => SetProperty(ref countryList, value); }

        private Country selectedCountry;
        /// <summary>
        /// A null selection leaves Employee's country untouched; any other value overwrites both
        /// CountryId and the Country object.
        /// </summary>
        public Country SelectedCountry
        {
            get => selectedCountry; set
            {
                SetProperty(ref selectedCountry, value);
                if (selectedCountry != null)
                {
                    Employee.CountryId = selectedCountry.Id;
                    Employee.Country = selectedCountry;
                }
            }
        }

        private List<Currency> currencyList;
        public List<Currency> CurrencyList { get => currencyList; set => SetProperty(ref currencyList, value); }

        private Currency selectedCurrency;
        /// <summary>
        /// Any value chosen here is overwritten by the settings currency when saving.
        /// </summary>
        public Currency SelectedCurrency
        {
            get => selectedCurrency; set
            {
                SetProperty(ref selectedCurrency, value);
                if (selectedCurrency != null)
                {
                    Employee.CurrencyId = selectedCurrency.Id;
                    Employee.Currency = selectedCurrency;
                }
            }
        }

        private List<Department> departmentList;
        public List<Department> DepartmentList { get => departmentList; set => SetProperty(ref departmentList, value); }

        private Department selectedDepartment;
        public Department SelectedDepartment
        {
            get => selectedDepartment; set
            {
                SetProperty(ref selectedDepartment, value);
                if (selectedDepartment != null)
                {
                    Employee.DepartmentId = selectedDepartment.Id;
                    Employee.Department = selectedDepartment;
                }
            }
        }

        private List<Designation> designationList;
        public List<Designation> DesignationList { get => designationList; set => SetProperty(ref designationList, value); }

        private Designation selectedDesignation;
        /// <summary>
        /// Like the other pickers, this writes the chosen designation's Id and the object itself
        /// onto Employee.
        /// </summary>
        public Designation SelectedDesignation
        {
            get => selectedDesignation; set
            {
                SetProperty(ref selectedDesignation, value);
                if (selectedDesignation != null)
                {
                    Employee.DesignationId = selectedDesignation.Id;
                    Employee.Designation = selectedDesignation;
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes employee form details
        /// </summary>

        public EmployeesFormViewModel(IConnectionService connectionService, INavigationService navigationService, ICountryService countryService, ICurrencyService currencyService,
            IDepartmentsService departmentsService, IDialogService dialogService, ISettingsService settingService,
            IEmployeesService EmployeeService, IDesignationsService designationsService) : base(connectionService, navigationService, dialogService, settingService)
        {
            Employee = new Employees();
            _EmployeeService = EmployeeService;
            _countryService = countryService;
            _currencyService = currencyService;
            _departmentsService = departmentsService;
            _designationsService = designationsService;

            // A new employee starts with today's date, at midnight, as its date of birth.
            Employee = new Employees
            {
                DateOfBirth = DateTime.Now.Date
            };
        }
        #endregion
        #region  Command
        /// <summary>
        /// Expression-bodied, so each read creates a new Command instance.
        /// </summary>
        public ICommand SaveCommand => new Xamarin.Forms.Command(OnSaveEmployee);
        public ICommand CancelCommand => new Xamarin.Forms.Command(OnCancelEmployee);
        #endregion
        #region Methods

        /// <summary>
        /// Call when the Cancel button is pressed.
        /// </summary>
        private async void OnCancelEmployee()
        {
            // The loading dialog is disposed once navigation back completes.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Saves the employee
        /// </summary>
        private async void OnSaveEmployee()
        {
            // The dialog is shown here and hidden in every branch below; it is not wrapped in a
            // using block.
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            // A failed validation only hides the dialog and clears the busy flag; no message is
            // shown here.
            if (Employee.ValidateProperties())
            {
                // Currency always comes from settings, replacing whatever the picker set.
                Employee.CurrencyId = _settingsService.CurrencyIdSetting;
                // The Id decides the call: Id 0 goes to AddEmployee, and Id 12 goes to
                // EditEmployee.
                var response = Employee.Id > 0 ? await _EmployeeService.EditEmployee(Employee) : await _EmployeeService.AddEmployee(Employee);
                // Both 201 Created and 200 OK count as success.
                if (response.StatusCode == System.Net.HttpStatusCode.Created || response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message name uses the same Id test as the call above. Subscribers
                    // receive the model returned by the server.
                    MessagingCenter.Send(this, Employee.Id > 0 ? "UpdateEmployee" : "AddEmployee", response?.Model);
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if (response.ResponseError != null || response.Errors != null)
                    {
                        // ResponseError wins when present; otherwise Errors are joined with
                        // commas, so ["Name required", "Email invalid"] becomes "Name
                        // required,Email invalid".
                        _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                    }
                }
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
            }
        }
        #endregion

        public override async Task InitializeAsync(object data)
        {
            // All four lists are loaded before the dialog is opened, because the Find calls below
            // search them.
            CountryList = (await _countryService.GetAllCountry())?.ModelList;
            CurrencyList = (await _currencyService.GetAllCurrency())?.ModelList;
            DepartmentList = (await _departmentsService.GetDepartments())?.ModelList;
            DesignationList = (await _designationsService.GetDesignations())?.ModelList;

            using (var dlg = _dialogService.Loading("Loading"))
            {
                // These are add-mode defaults; the edit branch below may turn off ShowEntry and
                // showCurrency.
                ShowEntry = true;
                showCurrency = true;
                PageTitle = "Add Employee";

                //Check the property which passed by argument is not null then 
                if (data != null)
                {
                    PageTitle = "Edit Employee";
                    // The passed object must be an Employees. The copy fetched from the server is
                    // edited, or the passed object when the server returns none.
                    var response = (await _EmployeeService.GetEmployeeById((Employees)data));
                    Employee = response?.Model ?? (Employees)data;


                    if (Employee.Id > 0)
                    {
                        // The entry is hidden for records that already exist on the server.
                        ShowEntry = false;
                    }

                    if (Employee?.CountryId != null)
                    {
                        // The match is taken from CountryList by Id, so the picker holds an item
                        // from its own list; the setter writes it back onto Employee.
                        SelectedCountry = CountryList?.Find(a => a.Id == Employee?.CountryId);
                    }
                    if (Employee?.Designation != null)
                    {
                        // Designation and Department reuse the employee's own objects rather than
                        // searching the loaded lists.
                        SelectedDesignation = Employee.Designation;
                    }

                    if (Employee?.Department != null)
                    {
                        SelectedDepartment = Employee.Department;
                    }
                    if (Employee?.CurrencyId != null)
                    {
                        // When found, the setter replaces Employee.Currency with the list item;
                        // when not found, the fetched Currency object remains.
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == Employee?.CurrencyId);
                        if (!string.IsNullOrEmpty(Employee.Currency.Name))
                        {
                            // The currency picker is hidden once the employee's currency has a
                            // name.
                            showCurrency = false;
                        }
                    }
                }
            }
        }
    }

}
