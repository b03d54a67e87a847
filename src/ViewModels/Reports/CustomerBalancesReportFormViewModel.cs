/*
 * Drives the customer balances report form: it loads branch, customer category and master group
 * lists, runs the report through the report service, and exposes the filtered rows and
 * record-exist flags to the view. One CustomerBalancesParams object, created in the constructor
 * with today's date, is the shared state. The category and master group setters write ids into it,
 * OnShowReport adds ShowZero and branch ids, and the PDF and Send actions pass the same object on.
 * InitializeAsync loads branches before fetching the first report so that each row can be given
 * its branch name.
 */
using Acr.UserDialogs;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels.Reports
{
    class CustomerBalancesReportFormViewModel : ViewModelBase
    {
        #region Global Variables
        private readonly ICustomerBalancesReportService _customerBalancesReportService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IBranchService _branchService;
        private readonly ICustomerCategoryService _customerCategoryService;

        /// <summary>
        /// Resolved through the Xamarin.Forms DependencyService when the view model is built,
        /// rather than passed to the constructor like the services above.
        /// </summary>
        private readonly IDownloader downloader = DependencyService.Get<IDownloader>();

        #endregion

        #region Data Property
        private ObservableCollection<CustomerBalancesReportItem> customerBalancesReportItems;

        /// <summary>
        /// Replacing the collection also refreshes the action button flags, so every report run
        /// updates them, including one that yields null.
        /// </summary>
        public ObservableCollection<CustomerBalancesReportItem> CustomerBalancesReportItems
        {
            get { return customerBalancesReportItems; }
            set 
            {
                SetProperty(ref customerBalancesReportItems, value);
                ShowActionButtons();
            }
        }

        private CustomerBalancesParams customerBalancesParams;

        public CustomerBalancesParams CustomerBalancesParams
        {
            get { return customerBalancesParams; }
            set { SetProperty(ref customerBalancesParams, value); }
        }

        //CustomerCategory
        private List<ContactCategory> customerCategoryList;

        public List<ContactCategory> CustomerCategoryList
        {
            get { return customerCategoryList; }
            set { SetProperty(ref customerCategoryList, value); }
        }

        private ContactCategory selectedCustomerCategory;

        public ContactCategory SelectedCustomerCategory
        {
            get { return selectedCustomerCategory; }
            // Also copies the category id into the shared params, or null when the selection is
            // cleared. CustomerBalancesParams must already exist, and the constructor creates it
            // before anything else.
            set { SetProperty(ref selectedCustomerCategory, value); CustomerBalancesParams.CustomerCategoryId = selectedCustomerCategory?.Id; }
        }

        //branch
        private List<int> selectedBranchIndices;

        /// <summary>
        /// Positions of the chosen rows in BranchList, not branch ids; OnShowReport maps them to
        /// ids when the report is run.
        /// </summary>
        public List<int> SelectedBranchIndices
        {
            get { return selectedBranchIndices; }
            set { SetProperty(ref selectedBranchIndices, value); }
        }

        private List<Branch> branchList;

        public List<Branch> BranchList
        {
            get { return branchList; }
            set { SetProperty(ref branchList, value); }
        }

        private Branch selectedBranch;

        public Branch SelectedBranch
        {
            get { return selectedBranch; }
            set { SetProperty(ref selectedBranch, value); }
        }

        //MasterGroup
        private List<MasterGroup> masterGroupsList;

        public List<MasterGroup> MasterGroupsList
        {
            get { return masterGroupsList; }
            set { SetProperty(ref masterGroupsList, value); }
        }

        private MasterGroup selectedMasterGroup;

        public MasterGroup SelectedMasterGroup
        {
            get { return selectedMasterGroup; }
            // Follows the same pattern as the category: the master group id goes into the shared
            // params, and null is written when the selection is cleared.
            set { SetProperty(ref selectedMasterGroup, value); CustomerBalancesParams.MasterGroupId = selectedMasterGroup?.Id; }
        }

        #endregion

        private void ShowActionButtons()
        {
            if (CustomerBalancesParams.Id > 0)
            {
                ShowCopyPrintButton = true;
                ShowOptionButton = true;
            }
            else
            {
                ShowCopyPrintButton = true;
                ShowOptionButton = true;
            }
        }

        #region Boolean Properties
        /// <summary>
        /// When false, report runs drop rows whose balance in the relevant currency is zero. The
        /// value is copied into the params as ShowZero before each OnShowReport request.
        /// </summary>
        bool isShowZero;
        public bool IsShowZero
        {
            get { return isShowZero; }
            set { SetProperty(ref isShowZero, value); }
        }
        #endregion

        #region CostructersAndDestructor
        public CustomerBalancesReportFormViewModel(IConnectionService connectionService, INavigationService navigationService,
                                              IBranchService branchService, IDialogService dialogService, ISettingsService settingService, ICustomerBalancesReportService customerBalancesReportService, IMasterGroupService masterGroupService,
                                              ICustomerCategoryService customerCategoryService) :
            base(connectionService, navigationService, dialogService, settingService)
        {
            // The selection setters write into this object, so it has to exist before any binding
            // touches them. The as-of date defaults to today at midnight.
            CustomerBalancesParams = new CustomerBalancesParams { AsOfDate = DateTime.Now.Date };
            _customerBalancesReportService = customerBalancesReportService;
            _masterGroupService = masterGroupService;
            _customerCategoryService = customerCategoryService;
            _branchService = branchService;
        }


        /// <summary>
        /// Each command getter returns a fresh Command wrapping its handler on every read.
        /// </summary>
        public ICommand CustomerCategoryChangeCommand
        {
            get
            {
                return new Command<SelectionChangedEventArgs>(OnCustomerCategoryChange);
            }
        }

        public ICommand MasterGroupChangeCommand
        {
            get
            {
                return new Command<SelectionChangedEventArgs>(OnMasterGroupChange);
            }
        }

        public ICommand ShowZeroChangeCommand
        {
            get
            {
                return new Command<StateChangedEventArgs>(OnShowZeroChange);
            }
        }

        public ICommand ShowReportCommand
        {
            get
            {
                return new Command(OnShowReport);
            }
        }

        public ICommand PDFCommand
        {
            get { return new Command(OnPDFReport); }
        }

        public ICommand SendCommand
        {
            get { return new Command(OnSendReport); }
        }


        public ICommand OpenFullScreenDialog
        {
            get { return new Command(DisplayFullScreenDialog); }
        }

        public ICommand DisplayActionSheetCommand
        {
            get
            {
                return new Command<object>(OnDisplayActionSheetCommand);
            }
        }

        /// <summary>
        /// Offers Download PDF, passed as the action sheet's destructive button, and Send.
        /// DisplayActionSheet returns the text of the tapped button, and the switch routes it to
        /// the same handlers as PDFCommand and SendCommand. Any other result does nothing.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (CustomerBalancesParams.Id > 0 || CustomerBalancesParams.Id == 0)
            {
                string[] reportOption = { "Send" };
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", reportOption);
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Download PDF":
                        OnPDFReport();
                        break;
                    case "Send":
                        OnSendReport();
                        break;
                }
            }
        }

        private void OnCustomerCategoryChange(SelectionChangedEventArgs e)
        {
            if (e.Value == (object)"")
            {
                SelectedCustomerCategory = null;
            }
        }

        private void OnMasterGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == (object)"")
            {
                SelectedMasterGroup = null;
            }
        }

        /// <summary>
        /// Mirrors the switch state into IsShowZero; anything other than true, including null,
        /// clears it.
        /// </summary>
        private void OnShowZeroChange(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                IsShowZero = true;
            }
            else
            {
                IsShowZero = false;
            }
        }

        /// <summary>
        /// Runs the report with the current form state. It copies ShowZero, converts branch
        /// selections to ids, fetches, filters out zero balances unless ShowZero is set, attaches
        /// branch names and updates the record flags, keeping the loading dialog up until the end.
        /// </summary>
        private async void OnShowReport()
        {
            var loading = _dialogService.Loading("Loading");

            loading.Show();

            CustomerBalancesParams.ShowZero = IsShowZero;

            // Maps positions to ids. For example, indices [0, 2] over branches with ids 7, 9 and
            // 12 give BranchIds [7, 12]. With no selection an empty array is sent.
            if (SelectedBranchIndices != null)
            {
                List<int> BranchIds = new List<int>();

                foreach (int i in SelectedBranchIndices)
                {
                    BranchIds.Add(BranchList[i].Id);
                }

                CustomerBalancesParams.BranchIds = BranchIds.ToArray();
            }
            else
            {
                CustomerBalancesParams.BranchIds = new List<int>().ToArray();
            }
            var state = await _customerBalancesReportService.CustomerBalancesReport(CustomerBalancesParams);

            // A null response, or a failed request (no ModelList), leaves the list null, and the
            // checks below then report that no records exist.
            CustomerBalancesReportItems = state?.ModelList != null ? state.ModelList.ToObservableCollection() : null;

            if (!IsShowZero && CustomerBalancesReportItems != null)
            {
                // && binds tighter than ||. A row in the view model's CurrencyCode is kept when
                // Balance is nonzero, and a row in any other currency is kept when BalanceGuest is
                // nonzero. For example, a foreign-currency row with Balance 0 and BalanceGuest 5
                // stays, while a CurrencyCode row with the same numbers is dropped.
                CustomerBalancesReportItems = CustomerBalancesReportItems.Where(x=> x.CurrencyCode == CurrencyCode && x.Balance != decimal.Zero || x.CurrencyCode != CurrencyCode && x.BalanceGuest != decimal.Zero).ToObservableCollection();
            }

            if (CustomerBalancesReportItems != null)
            {
                foreach (var item in CustomerBalancesReportItems)
                {
                    if (BranchList != null && BranchList.Count > 0)
                    {
                        // A row whose BranchId matches no loaded branch gets a null name. When
                        // BranchList is null or empty, names are left as returned.
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }
                }
            }

            // Both flags come from the same final list, so exactly one of them is true.
            NoRecordExist = CustomerBalancesReportItems == null || CustomerBalancesReportItems.Count == 0;
            RecordExist = CustomerBalancesReportItems != null && (CustomerBalancesReportItems.Count > 0);
            IsBusy = true;
            MasterGroupValidateToggle = false;
            loading.Hide();
            IsBusy = false;
        }

        private void OnPDFReport()
        {
            string reportName = "CustomerBalancesReport";
            // PDF and Send pass the shared params as they stand. Category and master group ids
            // reflect the current selection, while BranchIds and ShowZero keep the values from the
            // last report run.
            PDFReport(FileModule.CustomerBalancesReport, CustomerBalancesParams, reportName);
        }

        private void OnSendReport()
        {
            string reportName = "CustomerBalancesReport";
            SendReport(FileModule.CustomerBalancesReport, CustomerBalancesParams, reportName);
        }

        /// <summary>
        /// Expects the command parameter to be an SfPopupLayout. The popup is sized to its content
        /// height instead of filling the screen.
        /// </summary>
        private void DisplayFullScreenDialog(object obj)
        {
            SfPopupLayout popup = obj as SfPopupLayout;

            popup.PopupView.IsFullScreen = false;

            popup.PopupView.AutoSizeMode = AutoSizeMode.Height;

            popup.Show(false);
        }

        #endregion

        #region OverideMethods
        /// <summary>
        /// Sets the page up in a fixed order. Branches load first so the initial report rows can
        /// get branch names, then the report runs with default params, then categories and master
        /// groups load. The loading dialog is disposed when the using block ends.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var loading = _dialogService.Loading("Loading"))
            {
                PageTitle = "Customer Balances Report";

                #region Branch
                // With branches enabled, the picker row gets a height of 60. Otherwise its height
                // is 0, which hides it and leaves BranchList unset, so no branch names are
                // attached.
                if(EnableBranch)
                {
                    var branch = await _branchService.GetAllBranches();
                    BranchList = branch?.ModelList;
                    BranchHeight = 60;
                }
                else
                {
                    if (!EnableBranch)
                        BranchHeight = 0;
                }

                // No branch indices are selected on first load, so the initial report is requested
                // with an empty BranchIds array.
                if (SelectedBranchIndices == null)
                {
                    CustomerBalancesParams.BranchIds = new List<int>().ToArray();
                }

                var response = await _customerBalancesReportService.CustomerBalancesReport(CustomerBalancesParams);

                CustomerBalancesReportItems = response?.ModelList != null ? response.ModelList.ToObservableCollection() : null;

                if (CustomerBalancesReportItems != null)
                {
                    foreach (var item in CustomerBalancesReportItems)
                    {
                        if (BranchList != null && BranchList.Count > 0)
                        {
                            item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                        }
                    }
                }

                // Applies the same zero-balance filter as OnShowReport. IsShowZero is still false
                // on first load unless it was set beforehand, so the initial list starts filtered.
                if(!IsShowZero && CustomerBalancesReportItems != null)
                {
                    CustomerBalancesReportItems = CustomerBalancesReportItems.Where(x => x.CurrencyCode == CurrencyCode && x.Balance != decimal.Zero || x.CurrencyCode != CurrencyCode && x.BalanceGuest != decimal.Zero).ToObservableCollection();
                }

                RecordExist = CustomerBalancesReportItems != null && (CustomerBalancesReportItems.Count > 0);
                NoRecordExist = CustomerBalancesReportItems == null || CustomerBalancesReportItems.Count == 0;
                #endregion

                #region CustomerCategory

                var ccres = await _customerCategoryService.GetCustomerCategory();
                CustomerCategoryList = ccres?.ModelList;

                #endregion

                #region MasterGroup
                // Uses the same show-or-hide pattern as branches, driven by MasterGroupHeight.
                if (MasterGroupEnable)
                {
                    var mg = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = mg?.ModelList;
                    MasterGroupHeight = 60;
                }
                else
                {
                    if (!MasterGroupEnable)
                        MasterGroupHeight = 0;
                }
                #endregion
            }
        }
        #endregion

    }
}
