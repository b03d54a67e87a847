/*
 * Backs the app's side menu: it holds the menu tree, the list of companies and the list of
 * branches, and it runs the commands that navigate, switch company or branch, and pull data into
 * the local store. On startup the constructor copies the static menu and builds the visible list.
 * InitializeAsync then loads the companies, picks the active one and passes it to SelectCompany.
 * SelectCompany stores the company id, loads its branches, applies the selection, refreshes the
 * header values and ends with SyncCompanyAsync. Branch switching and logout both read and write
 * the persisted values in _settingsService. Menu taps and group toggles both end in NavigateToUrl,
 * which resets those values on Logout before it swaps the detail page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using LorroTix.Enumerations;
using System.Collections.ObjectModel;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using LorroTix.ViewModels.Base;
using LorroTix.Utilities;
using LorroTix.Views;
using MainMenuItem = LorroTix.Utilities.MainMenuItem;
using Xamarin.Forms;
using LorroTix.Services.Helper;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Works as the binding source for the menu page; all UI state is exposed as properties whose
    /// setters raise change notifications for the view.
    /// </summary>
    public class MenuViewModel : ViewModelBase
    {
        private readonly ICompanyService _companyService;
        private readonly IBranchService _branchService;
        private readonly ISQLLiteHelper _sqlLiteHelper;
        private readonly ICompanySelector _companySelector;
        /// <summary>
        /// Source tree of menu groups; it is never filtered, and its Parent.Expanded flags decide
        /// what UpdateMenuItemList shows.
        /// </summary>
        private ObservableCollection<MainMenuItemList> _allMenuItems;
        /// <summary>
        /// Visible copy of AllMenuItems, rebuilt on each toggle with exactly one entry per group in
        /// the same order, which OnMenuToggle depends on when it maps an index back into
        /// AllMenuItems.
        /// </summary>
        private ObservableCollection<MainMenuItemList> _expendedMenuItems;
        /// <summary>
        /// The setter notifies on every assignment, even when the same instance is assigned again.
        /// </summary>
        public ObservableCollection<MainMenuItemList> AllMenuItems
        {
            get => _allMenuItems;
            set
            {
                _allMenuItems = value;
                OnPropertyChanged(nameof(AllMenuItems));
            }
        }
        public ObservableCollection<MainMenuItemList> ExpendedMenuItems
        {
            get => _expendedMenuItems;
            set
            {
                _expendedMenuItems = value;
                OnPropertyChanged(nameof(ExpendedMenuItems));
            }
        }
        /// <summary>
        /// Set at the end of SelectCompany from the branch response; it stays null when
        /// SelectCompany runs with no company.
        /// </summary>
        List<Branch> branchList;
        public List<Branch> BranchList
        {
            get => branchList;
            set => SetProperty(ref branchList, value);
        }
        Branch selectedBranch;
        /// <summary>
        /// Despite its name, this holds a Branch; a non-null value also writes its Id to
        /// BranchIdSetting, while null leaves the stored branch id untouched.
        /// </summary>
        public Branch SelectedCurrency
        {
            get => selectedBranch;
            set
            {
                SetProperty(ref selectedBranch, value);
                if (selectedBranch != null)
                {
                    _settingsService.BranchIdSetting = selectedBranch.Id;
                }
            }
        }

        

        /// <summary>
        /// AllMenuItems must be assigned before UpdateMenuItemList, because that method iterates
        /// it; Visibility starts true so that it pairs with ArrowRotate 0 for the first arrow tap.
        /// </summary>
        public MenuViewModel(IConnectionService connectionService,
           ICompanyService companyService, IBranchService branchService, ISQLLiteHelper sqlLiteHelper, INavigationService navigationService,
               IDialogService dialogService, ISettingsService settingsService, ICompanySelector companySelector) : base(connectionService, navigationService, dialogService, settingsService)
        {
            _companyService = companyService;
            _companySelector = companySelector;
            _branchService = branchService;
            _sqlLiteHelper = sqlLiteHelper;
            AllMenuItems = MainMenuItemList.AllMainMenuItems;
            UpdateMenuItemList();
            Visibility = true;
        }
        public string WelcomeText => "Hello ";
        private ObservableCollection<Company> _companies;
        /// <summary>
        /// The companies offered for switching: InitializeAsync fills it with all of them, and
        /// SelectCompany then narrows it to all except the selected one.
        /// </summary>
        public ObservableCollection<Company> companies {
            get => _companies;
            set
            {
                _companies = value;
                OnPropertyChanged(nameof(companies));
            }
        }
        /// <summary>
        /// Plain auto-property with no change notification; nothing in this class assigns it.
        /// </summary>
        public Company selectCompany { get; set; }
        private ObservableCollection<Company> allCompanies;
        /// <summary>
        /// Full company list that SelectCompany filters to build companies, so it must be set
        /// before SelectCompany runs; InitializeAsync and OnCompanyTapped both set it first.
        /// </summary>
        public ObservableCollection<Company> AllCompanies
        {
            get => allCompanies;
            set
            {
                allCompanies = value;
                OnPropertyChanged(nameof(AllCompanies));
            }
        }

       
        /// <summary>
        /// Reads the stored settings row; when CustomerCategoryLMDate differs from the fixed date
        /// in the check, the user must confirm before the sync starts, and when it equals that date
        /// the sync starts without asking.
        /// </summary>
        public async Task SyncCompanyAsync()
        {
            var model = _sqlLiteHelper.FetchSettings();
            if (model.CustomerCategoryLMDate != new DateTime(2010, 1, 1))
            {
                if (await UserDialogs.Instance.ConfirmAsync("Would you like to start the sync Now?", "Synchronization", "Yes", "No"))
                {
                    await StartSyncProcess();
                }
            }
            else
            {
                await StartSyncProcess();
            }
        }

        /// <summary>
        /// Pulls all tables only when connected and a JWT is stored; when connected with no token
        /// it does nothing and shows no message, and the dialog is passed into Synchronization so
        /// that it can report progress.
        /// </summary>
        private async Task StartSyncProcess()
        {

            var _IsInternetConnected = await _sqlLiteHelper.IsInternetConnectedAsync();
            if (!_IsInternetConnected)
            {
                _dialogService.ShowToast("No internet available");
            }
            else if (_IsInternetConnected && !string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
            {
                var dialog = _dialogService.Loading("Please wait, your data is downloading");

                dialog.Show();

                var taskArr = new List<Task>();
                var _companyTable = new List<string> { Tables.All };

                // The final false argument differs from the branch switch in OnTapBranches, which
                // passes true for the same pull.
                taskArr.Add(_sqlLiteHelper.Synchronization(_companyTable, Sync.Pull, dialog, false));

                // The list holds one task, so WhenAll just awaits that single synchronization
                // before the toast and Hide.
                await Task.WhenAll(taskArr);

                _dialogService.ShowToast("Synchronization completed"); ;
                dialog.Hide();
            }
        }


        /// <summary>
        /// Each get of these command properties builds a new Command instance.
        /// </summary>
        public ICommand MenuItemTappedCommand  => new Command(OnMenuItemTapped);

        public ICommand ArrowTappedCommand => new Command(OnArrowTapped);

        /// <summary>
        /// The rotation is computed from the old Visibility before it is flipped: visible (true)
        /// sets 180 and then hides, and hidden sets 0 and then shows; the argument is ignored.
        /// </summary>
        private void OnArrowTapped(object menuItemTappedEventArgs)
        {
            ArrowRotate = Visibility ? 180 : 0;
            Visibility = !Visibility;
        }

        public ICommand MenuToggleCommand => new Command(OnMenuToggle);

        private string _userEmail;
        public string UserEmail
        {
            get => _userEmail;
            set
            {
                _userEmail = value;
                OnPropertyChanged(nameof(UserEmail));
            }
        }

        public ICommand AddCompanyCommand => new Command(OnAddCompany);
        public ICommand BranchesCommand => new Command(OnTapBranches);

        /// <summary>
        /// IsBusy is true only while the navigation is awaited, and the using block disposes the
        /// loading dialog afterwards.
        /// </summary>
        async void OnAddCompany()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                await _navigationService.NavigateToAsync<CompanyFormViewModel>();
                IsBusy = false;
            }
        }

        private bool _visibility;
        public bool Visibility
        {
            get => _visibility;
            set
            {
                _visibility = value;
                OnPropertyChanged(nameof(Visibility));
            }
        }

        /// <summary>
        /// Degrees for the expand arrow; OnArrowTapped and OnCompanyTapped set it only to 0 or 180.
        /// </summary>
        private int _arrowRotate;
        public int ArrowRotate
        {
            get => _arrowRotate;
            set
            {
                _arrowRotate = value;
                OnPropertyChanged(nameof(ArrowRotate));
            }
        }

        /// <summary>
        /// Typed command, so the tapped Company arrives directly and is passed to OnCompanyTapped.
        /// </summary>
        public ICommand CompanyTappedCommand => new Command<Company>(async x => await OnCompanyTapped(x));

        private void OnMenuItemTapped(object menuItemTappedEventArgs)
        {

            // Any argument that is not an ItemTappedEventArgs carrying a MainMenuItem yields null,
            // which NavigateToUrl ignores.
            var menuItem = (menuItemTappedEventArgs as ItemTappedEventArgs)?.Item as MainMenuItem;
            NavigateToUrl(menuItem);
        }
        /// <summary>
        /// Shows a branch picker only when branches are enabled and more than one exists; a pick is
        /// applied only when it differs from the stored BranchIdSetting.
        /// </summary>
        async void OnTapBranches()
        {
            if (EnableBranch)
            {
                if (BranchList.Count > 1)
                {
                    // The sheet lists branch names; when two branches share a name, FirstOrDefault
                    // below resolves to the first one in BranchList.
                    var branchRes = BranchList.Select(x => x.Name).ToArray<string>();
                    var _branch = await UserDialogs.Instance.ActionSheetAsync("Select a Branch", "Ok", "Cancel", null, branchRes);
                    if (!string.IsNullOrEmpty(_branch))
                    {
                        // Picking the sheet's Ok or Cancel button keeps the branch as it is.
                        if (_branch == "Cancel" || _branch == "Ok")
                        {
                            return;
                        }
                        else
                        {
                            var selectedCustomer = BranchList.Where(x => x.Name == _branch).FirstOrDefault();
                            if (selectedCustomer.Id != _settingsService.BranchIdSetting)
                            {
                                using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                                {
                                    dlg.Show();
                                    IsBusy = true;
                                    // Keeps the previous id and name so that the offline path can
                                    // restore them after the new branch has been written
                                    // optimistically.
                                    var backupBranchId = _settingsService.BranchIdSetting;
                                    var backupBranchName = _settingsService.BranchNameSetting;

                                    _settingsService.BranchIdSetting = selectedCustomer.Id;
                                    _settingsService.BranchNameSetting = selectedCustomer.Name;
                                    // The new branch is applied before the connectivity check; for
                                    // example, switching from A to B with no network shows the
                                    // toast and restores A's id and name.
                                    BranchName = selectedCustomer.Name;
                                    var _IsInternetConnected = await _sqlLiteHelper.IsInternetConnectedAsync();
                                    if (!_IsInternetConnected)
                                    {
                                        _dialogService.ShowToast("No internet available");
                                        _settingsService.BranchIdSetting = backupBranchId;
                                        _settingsService.BranchNameSetting = backupBranchName;
                                        BranchName = backupBranchName;
                                    }
                                    else
                                    {
                                        // CustomerLMDate is set to null and saved before the pull;
                                        // this pull passes true as its last argument, unlike the
                                        // one started from StartSyncProcess.
                                        var settingsModel = _sqlLiteHelper.FetchSettings();
                                        settingsModel.CustomerLMDate = null;
                                        _sqlLiteHelper.UpdateSetting(settingsModel);
                                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                                        {

                                            var dialog = _dialogService.Loading("Please wait, your data is downloading");

                                            dialog.Show();

                                            var taskArr2 = new List<Task>();
                                            var _jobCardTable = new List<string> { Tables.All };

                                            taskArr2.Add(_sqlLiteHelper.Synchronization(_jobCardTable, Sync.Pull, dialog, true));

                                            await Task.WhenAll(taskArr2);

                                            _dialogService.ShowToast("Synchronization completed"); ;
                                            dialog.Hide();
                                        }
                                    }
                                    // The detail is replaced by a blank page before the dashboard
                                    // navigation; this runs on both the online and the offline
                                    // path.
                                    if (Application.Current.MainPage is MainView)
                                    {
                                        (Application.Current.MainPage as MainView).Detail = new Page(); 
                                    }
                                    await _navigationService.NavigateToAsync<DashboardViewModel>();
                                    // IsBusy is cleared and the outer dialog hidden only after the
                                    // dashboard navigation completes.
                                    IsBusy = false;
                                    dlg.Hide();
                                }

                            }
                        }



                    }
                }
            }
        }
        /// <summary>
        /// Ignores a null item or one without a ViewModelToLoad; Logout is recognised only by its
        /// MenuText.
        /// </summary>
        private void NavigateToUrl(MainMenuItem menuItem)
        {
            if (menuItem?.ViewModelToLoad != null)
            {
                //Clear preferences if user logs out
                if (menuItem?.MenuText == "Logout")
                {
                    // After Clear, every user, currency, feature-flag, caption, company and branch
                    // value is also written back to an empty, false, zero or Guid.Empty value.
                    _settingsService.Clear();
                    _settingsService.UserNameSetting = "";
                    _settingsService.UserIdSetting = 0;
                    _settingsService.JWTTokenSetting = "";
                    _settingsService.TokenExpireInSetting = 0;

                    _settingsService.CurrencySymbolSetting = "";
                    _settingsService.CurrencyCodeSetting = "";
                    _settingsService.CurrencyIdSetting = 0;
                    _settingsService.CurrencyNameSetting = "";
                    _settingsService.ShowCurrencySymbolSetting = false;

                    _settingsService.MasterGroupEnableSetting = false;                    
                    _settingsService.BranchEnableSetting = false;
                    _settingsService.MultipleDiscountEnableSetting = false;
                    _settingsService.SalesGeographyEnableSetting = false;
                    _settingsService.SalesmansOnOrderEnableSetting = false;
                    _settingsService.OrderBookersOnOrderEnableSetting = false;
                    _settingsService.DeliveryPersonsOnOrderEnableSetting = false;
                    _settingsService.DetailGroupAEnableSetting = false;
                    _settingsService.DetailGroupBEnableSetting = false;
                    _settingsService.MasterGroupCaptionSetting = "";
                    _settingsService.DetailGroupACaptionSetting = "";
                    _settingsService.DetailGroupBCaptionSetting = "";
                    _settingsService.TextField1CaptionSetting = "";
                    _settingsService.TextField2CaptionSetting = "";

                    _settingsService.CurrencySymbolEnableSetting = false;
                    _settingsService.MutipleCurrencyEnableSetting = false;

                    _settingsService.CompanyNameSetting = "";
                    _settingsService.BranchNameSetting = "";
                    _settingsService.CompanyIdSetting = Guid.Empty;
                    _settingsService.BranchIdSetting = 0;
                    _settingsService.UserEmailSetting = "";
                    
                    _settingsService.SaleQuotationsTerms = "";
                    _settingsService.SaleInvoiceComments = "";
                    _settingsService.IsMasterGroupRequired = false;
                    // The back stack is cleared last, after all stored values are reset, so the
                    // navigation below starts from an empty history.
                    _navigationService.ClearBackStack();
                }
                var pageType = menuItem?.ViewModelToLoad;
                (Application.Current.MainPage as MainView).Detail = new Page();
                _navigationService.NavigateToAsync(pageType);
            }
        }

        private string appVersion;
        public string AppVersion
        {
            get => appVersion;
            set
            {
                SetProperty(ref appVersion, value);
            }
        }
        /// <summary>
        /// Finds the tapped group in ExpendedMenuItems and uses that index in AllMenuItems, which
        /// works because both lists hold the groups in the same order; for example, tapping the
        /// third group uses AllMenuItems[2].Parent.
        /// </summary>
        private void OnMenuToggle(object menutoggleEventArgs)
        {
            var toggleId = ExpendedMenuItems.IndexOf((MainMenuItemList)menutoggleEventArgs);
            if (toggleId > -1)
            {
                var menuItem = AllMenuItems[toggleId].Parent;
                // Expandable groups flip their Expanded flag and rebuild the visible list; a group
                // with no expand icon and a view model navigates instead; expandable groups never
                // navigate.
                if (menuItem.ShowExpandIcon)
                {
                    AllMenuItems[toggleId].Parent.Expanded = !AllMenuItems[toggleId].Parent.Expanded;
                    UpdateMenuItemList();
                }
                if (menuItem.ViewModelToLoad != null && !menuItem.ShowExpandIcon)
                {
                    NavigateToUrl(new MainMenuItem { ViewModelToLoad = menuItem.ViewModelToLoad, MenuText = menuItem.MenuText });
                }
            }
        }

        /// <summary>
        /// Reloads the companies, applies the tapped one, collapses the company list state
        /// (Visibility true, arrow 0) and opens the dashboard on a blank detail page.
        /// </summary>
        private async Task OnCompanyTapped(Company selectedCompany)
        {
            using (var _dlg = _dialogService.Loading("Loading"))
            {
                _dlg.Show();
                IsBusy = true;
                var companyRes = await _companyService.GetAllCompanies(true);
                AllCompanies = companyRes?.ModelList.ToObservableCollection();
                await SelectCompany(selectedCompany);
                Visibility = true;
                ArrowRotate = 0;
                if (Application.Current.MainPage is MainView)
                {
                    (Application.Current.MainPage as MainView).Detail = new Page();
                }
                await _navigationService.NavigateToAsync<DashboardViewModel>();

                IsBusy = false;
                _dlg.Hide();
            }
        }
        /// <summary>
        /// Builds a new collection on each call: every group is copied as a header, and its
        /// children are included only when it is expanded.
        /// </summary>
        private void UpdateMenuItemList()
        {
            ExpendedMenuItems = new ObservableCollection<MainMenuItemList>();
            foreach (var item in AllMenuItems)
            {
                var menuItems = new MainMenuItemList(item.Parent.MenuItemType, item.Parent.MenuText, item.Parent.ViewModelToLoad, item.Parent.Expanded, item.Parent.ShowExpandIcon);

                if (item.Parent.Expanded)
                {
                    foreach (var child in item)
                    {
                        menuItems.Add(child);
                    }

                    // An expanded Setup group also gets optional items in a fixed order: master
                    // group, then detail group A, then detail group B, each captioned from
                    // settings; with only master group and group B enabled, two items follow the
                    // static children.
                    if(item.Parent.MenuItemType == MenuItemType.Setup)
                    {
                        if (_settingsService.MasterGroupEnableSetting)
                        {
                            menuItems.Add(new MainMenuItem
                            {
                                MenuText = _settingsService.MasterGroupCaptionSetting,
                                ViewModelToLoad = typeof(MasterGroupListViewModel),
                                MenuItemType = MenuItemType.MasterGroup
                            });

                        }
                        if (_settingsService.DetailGroupAEnableSetting)
                        {
                            menuItems.Add(new MainMenuItem
                            {
                                MenuText = _settingsService.DetailGroupACaptionSetting,
                                ViewModelToLoad = typeof(DetailGroupAListViewModel),
                                MenuItemType = MenuItemType.DetailAGroup
                            });

                        }
                        if (_settingsService.DetailGroupBEnableSetting)
                        {
                            menuItems.Add(new MainMenuItem
                            {
                                MenuText = _settingsService.DetailGroupBCaptionSetting,
                                ViewModelToLoad = typeof(DetailGroupBListViewModel),
                                MenuItemType = MenuItemType.DetailBGroup
                            });

                        }
                    }
                }
                // A group is added even when collapsed, which keeps the one-entry-per-group rule
                // that OnMenuToggle relies on.
                ExpendedMenuItems.Add(menuItems);
            }
        }

        /// <summary>
        /// A null company skips the branch and header updates but still runs SyncCompanyAsync, and
        /// BranchList then becomes null.
        /// </summary>
        public async Task SelectCompany(Company selectedCompany)
        {
            ResponseModel<Branch> branches = null;
            if (selectedCompany != null)
            {
                // The company id is stored before GetAllBranches is called, and the company
                // selector runs after the Branches list is attached.
                _settingsService.CompanyIdSetting = selectedCompany.Id;
                branches = await _branchService.GetAllBranches();
                selectedCompany.Branches = branches.ModelList.ToList<LorroTix.SQLLIteDB.Entity.Branch>();
                await _companySelector.SelectAsync(_settingsService, selectedCompany);
                CompanyName = _settingsService.CompanyNameSetting;
                CompanyLogo = selectedCompany.Logo;
                DecimalPlaces = selectedCompany.DecimalPlaces;
                BranchName = _settingsService.BranchNameSetting;
                // The branch name and selector show only with more than one branch, which is the
                // same count that OnTapBranches requires.
                ShowBranches = selectedCompany.Branches.Count > 1;
                ShowBranchName = ShowBranches;
                // Rebuilds the switch list from AllCompanies without the selected company,
                // compared by Id.
                companies = AllCompanies.ToList().FindAll(x => x.Id != selectedCompany.Id).ToObservableCollection();
                
            }
            await SyncCompanyAsync();
            BranchList = branches?.ModelList;
        }
        public override async Task InitializeAsync(object data)
        {
           
            // The version text comes from the platform's IAppVersion implementation, resolved as a
            // global instance.
            AppVersion = $"Version {DependencyService.Get<IAppVersion>(DependencyFetchTarget.GlobalInstance).GetVersion()}";
            UserEmail = _settingsService.UserEmailSetting;
            var companyRes = await _companyService.GetAllCompanies(true);

            companies = companyRes?.ModelList.ToObservableCollection();
            AllCompanies = companies;
            if (companies != null && companies.Any())
            {
                foreach (var company in companies)
                {
                    // A null logo becomes "download.png"; any other value is prefixed with the
                    // server address, so "/img/a.png" becomes ServerAddressSetting + "/img/a.png".
                    company.Logo = company.Logo == null ? "download.png" : _settingsService.ServerAddressSetting + company.Logo;
                }
                var selectedCompany = companies.FirstOrDefault();
                if (!string.IsNullOrEmpty(_settingsService.ActiveCompanySetting))
                {
                    // Picks the company whose Slug matches the stored active company;
                    // SingleOrDefault throws if two companies share that slug, and when none
                    // matches the code falls back to the first company.
                    selectedCompany = companies.SingleOrDefault(x => x.Slug == _settingsService.ActiveCompanySetting);
                }
                if (selectedCompany == null)
                {
                    selectedCompany = companies.FirstOrDefault();
                }
                await SelectCompany(selectedCompany);
            }
        }

    }
}
