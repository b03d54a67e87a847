/*
 * Lists the companies and makes one of them active. InitializeAsync loads every company and
 * selects the first one when settings hold no active company. Tapping a company selects it and
 * moves on to the customer list. Selection is handed to the menu view model on the main page's
 * binding context, so this view model keeps no selected-company state of its own.
 */
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Helper;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using LorroTix.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class CompanyViewModel: ViewModelBase
    {
        private readonly ICompanyService _coompanyService;
        private readonly IBranchService _branchService;
        private ICompanySelector _companySelector;
      
        public CompanyViewModel(
         IConnectionService connectionService,
         INavigationService navigationService,
         IDialogService dialogService,
         ISettingsService settingService,
         ICompanyService _companyService,
         IBranchService branchService,
         ICompanySelector companySelector)
         : base(connectionService, navigationService, dialogService, settingService)
        {
            _coompanyService = _companyService;
            _branchService = branchService;
            _companySelector = companySelector;          
        }

        private ObservableCollection<Company> _companies;
        public ICommand CompanyTappedCommand =>
         new Command<Company>(OnCompanyTapped);

        /// <summary>
        /// Every assignment raises the change notification, even when the same collection is
        /// assigned again, so the bound list always refreshes.
        /// </summary>
        public ObservableCollection<Company> companies
        {
            get
            {
                return _companies;
            }
            set
            {
                _companies = value;
                OnPropertyChanged("companies");
            }
        }

    
        private List<Branch> branches;
        public List<Branch> Branches
        {
            get
            {
                return branches;
            }
            set
            {
                _ = SetProperty(ref branches, value,
                    nameof(Branches));
            }
        }


        private async void OnCompanyTapped(Company selectedCompany)
        {
            // The loading dialog stays up for the whole select-and-navigate sequence, and the
            // using block disposes it even if a step throws.
            using (var dlg = _dialogService.Loading("Loading"))
            {
                //For disable usr responding, while loading.
                dlg.Show();
                IsBusy = true;

                await SelectCompany(selectedCompany);
                // When the main page is a MainView, its Detail is first set to an empty Page.
                // Other main page types skip this step.
                if (Application.Current.MainPage is MainView)
                {
                    (Application.Current.MainPage as MainView).Detail = new Page();
                }
                await _navigationService.NavigateToAsync<CustomerListViewModel>();
                IsBusy = false;
                dlg.Hide();
            }
        }

        public async override Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var response = await _coompanyService.GetAllCompanies(false);
                // A null response short-circuits the whole expression, which leaves companies null
                // and skips the auto-select below.
                this.companies = response?.ModelList.ToObservableCollection();
                // A company is picked only when no active company is saved. For example, with an
                // empty setting and three companies returned, the first one becomes active. An
                // existing setting is left as it is.
                if (string.IsNullOrEmpty(_settingsService.ActiveCompanySetting) && this.companies != null && this.companies.Any())
                {
                    await SelectCompany(this.companies.FirstOrDefault());
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// The side menu makes the company active, as a switch in the menu does, so the menu shows
        /// the company, its branch and its branches.
        /// </summary>
        private async Task SelectCompany(Company selectedCompany)
        {
            // The main page's BindingContext must be a MainViewModel. Any other type makes the
            // cast throw InvalidCastException, and a null context leads to a
            // NullReferenceException.
            await ((MainViewModel)Application.Current.MainPage.BindingContext).MenuViewModel.SelectCompany(selectedCompany);
        }
    }
}
